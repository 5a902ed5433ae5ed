/*
 * Keeps a per-robot selection of controller features and checks each change against the rules of
 * the loaded product manifests and licenses. Licenses go to the License object. Each manifest is
 * read twice: into ProductInformation for duplicate and product-dependency checks, and into
 * ProductManifestReader for features, categories, dependency and conflict rules and media
 * packages. Selection state lives in selectionDB, five lists where index 0 holds features not tied
 * to a robot and indexes 1 to 4 hold each robot's features. SetFeature, SelectFeature and
 * UnSetFeature read that state through shared lookup helpers and then edit it, so products must be
 * added before any feature call, and each feature call sees the effect of the ones before it.
 */
namespace OptionManager
{
using LicenseManager;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;

/// <summary>
/// RoboticsOption class provides API services to manage the robot controller options.
/// </summary>
public class RoboticsOption
{
    /// <summary>
    /// Public field, so callers can reach the License object directly. Every license check in this
    /// class (HasLicense, GetLicenseLimit) goes through it, so replacing it changes what SetFeature
    /// and IsExclusive see.
    /// </summary>
    public LicenseManager.License licenseManagerObject;
    /// <summary>
    /// One parsed manifest reader per added product, in add order. Feature, category, rule and
    /// media lookups scan this list front to back and usually take the first hit, so an earlier
    /// product's entry wins when two products define the same feature id or rule.
    /// </summary>
    internal List<ProductManifestReader> productsInfoDB;

    /// <summary>
    /// Selection state: five lists indexed by robot number. Index 0 holds features not bound to a
    /// robot; indexes 1 to 4 hold robot features per robot. A robot number outside 0 to 4 makes any
    /// indexing here throw IndexOutOfRangeException.
    /// </summary>
    private List<Feature>[] selectionDB;
    /// <summary>
    /// Header information of each added product, in add order; GetProductDependency looks here for
    /// the products that other products depend on.
    /// </summary>
    private List<ProductInformation> addedProductsInfo;
    /// <summary>
    /// Product-to-product dependencies of every added product, flattened into one list; entries are
    /// appended on each AddProduct and never removed.
    /// </summary>
    private List<ProductDependencyInformation> productDependencyInfo;
    
    /// <summary>
    /// Suffix of the not-found message thrown by GetFeatureInformation. SelectFeature, SetFeature
    /// and GetConflictFeatures test caught messages for this text to tell an unknown feature id
    /// apart from other OptionManagerException cases, so changing it changes their behaviour too.
    /// </summary>
    const string constFeatureNotAvailable = "is not part of the added product manifest files features, check the feature name or dependency products";

    #region ctor

    /// <summary>
    /// Constructs a default robotics api object.
    /// </summary>
    public RoboticsOption()
    {
        // A new License object starts each instance; licenses must be loaded before any SetFeature
        // call that involves a feature requiring one.
        licenseManagerObject = new License();
        productsInfoDB = new List<ProductManifestReader>();

        // Five slots give index 0 for robot-independent features and 1 to 4 for robots.
        // IsExclusive hard-codes 1 to 4 while other loops use Length, so both must change together
        // if the robot count changes.
        selectionDB = new List<Feature>[5];

        // Each slot gets an empty list here, so later code can add to and enumerate any slot
        // without creating it first.
        for (int selectionDBsCounter = 0; selectionDBsCounter < selectionDB.Length; selectionDBsCounter++)
            selectionDB[selectionDBsCounter] = new List<Feature>();

        addedProductsInfo = new List<ProductInformation>();
        productDependencyInfo = new List<ProductDependencyInformation>();       
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Loads license file to the API.
    /// </summary>
    /// <param name="licenseFilePath">Full path to the license file.</param>
    public void LoadLicense(string licenseFilePath)
    {
        // A null or empty path is rejected as an argument error before the file system is touched;
        // a path to a missing file gets an OptionManagerException instead.
        if (string.IsNullOrEmpty(licenseFilePath))
        {
            throw new ArgumentException("Invalid Input");
        }

        if (!File.Exists(licenseFilePath))
        {
            throw new OptionManagerException("License File Does not Exist");
        }

        // Parsing and storing the license are left to the license object.
        licenseManagerObject.AddLicense(licenseFilePath);
    }

    /// <summary>
    /// Loads license memory stream to the API.
    /// </summary>
    /// <param name="license">License file memory stream.</param>
    public void LoadLicense(MemoryStream license)
    {
        // Only null is rejected here; any content check belongs to the license object.
        if (license == null)
        {
            throw new ArgumentException("Invalid Input");
        }

        licenseManagerObject.AddLicense(license);
    }

    /// <summary>
    /// Exposes what the license object reports for the licenses loaded through LoadLicense.
    /// </summary>
    public IEnumerable<LicenseInformation> GetAddedLicenses()
    {
        return licenseManagerObject.LicensesInformation;
    }

    /// <summary>
    /// Read from the license object on each access; nothing is cached in this class.
    /// </summary>
    public string RobotWareLicenseSerialNumber { get { return licenseManagerObject.SerialNumber; } }
    
    /// <summary>
    /// Adds product manifest file to the API.
    /// </summary>
    /// <param name="productManifestFilePath">full path to the product manifest file</param>
    public void AddProduct(string productManifestFilePath)
    {
        if (string.IsNullOrEmpty(productManifestFilePath))
        {
            throw new ArgumentException("Invalid Input");            
        }

        if (!File.Exists(productManifestFilePath))
        {
            throw new OptionManagerException("Product manifest file Does not Exist");            
        }
        
        // The manifest is read here for its header only; it is read again below into a
        // ProductManifestReader for features and rules.
        ProductInformation productInfo = ProductInformation.GetProductInformation(productManifestFilePath);

        // Rejection covers more than a repeat. A same-named product whose loaded version passes
        // the HasHigherOrEqualVersion check against the new one, or a second product of type robot
        // package or host system interface, also ends up as this Product Already Added error.
        if (!ValidateProductInformation(productInfo))
        {                        
            throw new OptionManagerException("Product Already Added");            
        }        
        
        // The three lists are filled in this order, and productsInfoDB, which the duplicate check
        // reads, is updated last. If the reader call below throws, addedProductsInfo and
        // productDependencyInfo already hold this product.
        addedProductsInfo.Add(productInfo);
        
        // Products without dependencies add nothing to productDependencyInfo.
        if (productInfo.ProductDependencyInfo.Count != 0)
        {
            productDependencyInfo.AddRange(productInfo.ProductDependencyInfo.ToList<ProductDependencyInformation>());
        }

        // The reader holds the features, categories, rules and media entries that every later
        // lookup in this class uses.
        productsInfoDB.Add(ProductManifestReader.ProductManifestFileReader(productManifestFilePath));        
    }

    /// <summary>
    /// Adds product manifest memory stream to the API.
    /// </summary>
    /// <param name="productManifest">Product manifest memory stream</param>
    public void AddProduct(MemoryStream productManifest)
    {
        if (productManifest == null)
        {
            throw new ArgumentException("Invalid Input");
        }
        
        // Same steps and order as the path overload, with the stream handed to both readers.
        ProductInformation productInfo = ProductInformation.GetProductInformation(productManifest);

        if (!ValidateProductInformation(productInfo))
        {                        
            throw new OptionManagerException("Product Already Added");            
        }

        addedProductsInfo.Add(productInfo);

        if (productInfo.ProductDependencyInfo.Count != 0)
        {
            productDependencyInfo.AddRange(productInfo.ProductDependencyInfo.ToList<ProductDependencyInformation>());
        }

        productsInfoDB.Add(ProductManifestReader.ProductManifestFileReader(productManifest));        
    }

    /// <summary>
    /// Checks whether the added products have dependencies that are not fulfilled for the platform.
    /// </summary>
    /// <param name="platformType"></param>
    /// <returns></returns>
    public bool HasProductDependency(Platform platformType)
    {
        // True when GetProductDependency reports at least one unmet dependency for the platform.
        if (GetProductDependency(platformType).Count() != 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the product dependencies of the added products that are not fulfilled for the platform.
    /// </summary>
    /// <param name="platformType"></param>
    /// <returns></returns>
    public IEnumerable<ProductDependencyInformation> GetProductDependency(Platform platformType)
    {
        List<ProductDependencyInformation> productDependeciesList = new List<ProductDependencyInformation>();

        // Walks every dependency declared by added products and keeps those that apply to the
        // platform and are not met. A dependency is met when an added product of the same name
        // passes both version checks; if no added product has that name, the dependency is
        // reported.
        foreach (ProductDependencyInformation productDependency in productDependencyInfo)
        {
            if (!productDependency.PlatformTypes.Contains(platformType))
            {
                continue;
            }

            // The flag ends true only if the inner loop breaks on a name match, because every
            // non-matching product sets it false. addedProductsInfo is not empty here, since a
            // dependency enters productDependencyInfo only together with its own product.
            bool isProductFound = true;

            foreach (ProductInformation productInformation in addedProductsInfo)
            {
                // Names are compared lower-cased with the invariant culture, so casing differences
                // between manifests do not matter.
                if (productInformation.Name.ToLower(CultureInfo.InvariantCulture) == productDependency.Name.ToLower(CultureInfo.InvariantCulture))
                {
                    // The arguments are swapped between the two checks, so one bounds the product
                    // version from below by MinVersion and the other from above by MaxVersion. For
                    // a 2.0 to 3.0 range, an added 2.5 passes both and 3.1 fails the second and is
                    // reported.
                    VersionComparison minimumVersionCheck = new VersionComparison(productInformation.Version, productDependency.MinVersion);
                    VersionComparison maximumVersionCheck = new VersionComparison(productDependency.MaxVersion, productInformation.Version);

                    if (!minimumVersionCheck.HasHigherOrEqualVersion || !maximumVersionCheck.HasHigherOrEqualVersion)
                    {
                        productDependeciesList.Add(productDependency);
                    }

                    isProductFound = true;
                    break;
                }

                isProductFound = false;
            }

            if (!isProductFound)
            {
                productDependeciesList.Add(productDependency);
            }
        }

        return productDependeciesList;
    }

    #endregion

    #region Feature Getters and setters

    /// <summary>
    /// Gets currently selected feature names.
    /// </summary>
    public IEnumerable<Feature> SelectedFeatures
    {
        get
        {
            // Builds a fresh list on each call by appending slot 0, then robots 1 to 4 in order.
            // The Feature objects are the stored ones, but adding to or removing from the returned
            // list does not change the selection.
            List<Feature> setOptionNames = new List<Feature>();

            for (int selectionDBInternalCounter = 0; selectionDBInternalCounter < selectionDB.Length; selectionDBInternalCounter++)
            {
                List<Feature> features = selectionDB[selectionDBInternalCounter];

                setOptionNames.AddRange(features);
            }
            return setOptionNames;
        }
    }

    /// <summary>
    /// Gets feature Catogories.
    /// </summary>
    public IEnumerable<CategoryInformation> CategoryInfo
    {
        get
        {
            // Categories from every manifest in add order; a category defined by two products
            // appears twice.
            List<CategoryInformation> categoryNameInformation = new List<CategoryInformation>();

            foreach (ProductManifestReader productManifestReader in productsInfoDB)
            {
                categoryNameInformation.AddRange(productManifestReader.CategoriesInfo);
            }

            return categoryNameInformation;
        }
    }

    /// <summary>
    /// Gets feature Catogory names.
    /// </summary>
    public IEnumerable<string> CategoryNames
    {
        get
        {
            // Names only, with the same order and repeats as CategoryInfo.
            List<string> categoryNames = new List<string>();

            foreach (ProductManifestReader productManifestReader in productsInfoDB)
            {
                foreach (CategoryInformation categoryInformation in productManifestReader.CategoriesInfo)
                {
                    categoryNames.Add(categoryInformation.Name);
                }
            }

            return categoryNames;
        }
    }

    /// <summary>
    /// Gets mainfest information.
    /// </summary>
    public IEnumerable<ProductInformation> ProductInfo
    {
        get
        {
            // Product headers are taken from the manifest readers, not from addedProductsInfo,
            // though both are filled by the same AddProduct calls.
            List<ProductInformation> productInfo = new List<ProductInformation>();

            foreach (ProductManifestReader productManifestReader in productsInfoDB)
            {
                productInfo.Add(productManifestReader.ProductInfo);
            }

            return productInfo;
        }
    }

    #endregion

    #region Feature Selection 
       
    /// <summary>
    /// Clears the internal selections 
    /// </summary>
    public void ClearSelection()
    {
        // Empties every slot in place; loaded products and licenses are kept, so features can be
        // selected again at once.
        for (int counter = 0; counter < selectionDB.Length; counter++)
        {
            List<Feature> features = selectionDB[counter];
            features.Clear();
        }
    }
    
    /// <summary>
    /// Case-insensitive lookup of a feature id across all manifests in add order, returning the
    /// first match. Most methods here call it first and let its exceptions escape, so an id missing
    /// from every manifest stops them with the constFeatureNotAvailable message.
    /// </summary>
    public FeatureInformation GetFeatureInformation(string featureId)
    {
        if (string.IsNullOrEmpty(featureId))
        {
            throw new ArgumentException("Invalid Input");
        }

        // With no products loaded the error is this different message, which the callers that
        // catch by constFeatureNotAvailable do not treat as not-found and rethrow.
        if (productsInfoDB.Count == 0)
        {
            throw new OptionManagerException("Product Info is null");
        }

        foreach (ProductManifestReader productManifest in productsInfoDB)
        {
            foreach (FeatureInformation feature in productManifest.FeaturesInfo)
            {
                if (featureId.ToLower(CultureInfo.InvariantCulture) == feature.Id.ToLower(CultureInfo.InvariantCulture))
                {
                    return feature;
                }
            }
        }

        // The id is joined directly to the shared suffix; catching code looks for the suffix, not
        // the whole message.
        throw new OptionManagerException("Feature: " + featureId + constFeatureNotAvailable);
    }
    
    /// <summary>
    /// Returns the name of the first category, across manifests in add order, whose feature list
    /// contains the id. Unlike GetFeatureInformation, the match uses the collection's own Contains
    /// rather than a lower-cased comparison, and an id in no category raises a different message.
    /// </summary>
    public string GetCategoryName(string featureId)
    {
        if (string.IsNullOrEmpty(featureId))
        {
            throw new ArgumentException("Invalid Input");
        }

        if (productsInfoDB.Count == 0)
        {
            throw new OptionManagerException("Product Info is null");
        }

        foreach (ProductManifestReader productManifest in productsInfoDB)
        {
            foreach (CategoryInformation category in productManifest.CategoriesInfo)
            {
                if (category.CategoryFeatures.Contains(featureId))
                {
                    return category.Name;
                }
            }
        }

        throw new OptionManagerException("Feature: " + featureId + " does not belong to any categories");
    }        

    /// <summary>
    /// Selects the specific feature.
    /// </summary>
    /// <param name="feature">Specific feature.</param>
    /// <returns>status of feature selected or not.</returns>
    public OptionSelectionResult SelectFeature(Feature feature)
    {
        // Lighter variant of SetFeature: no null check on feature, no license check, no zero-robot
        // check, and GetDependencyList returns the raw rule instead of an unmet one. A feature
        // passing every check is added to its slot, and the status then only tells whether a
        // dependency rule exists.
        OptionSelectionResult result = new OptionSelectionResult();           

        FeatureInformation featureInfo = null;
        try
        {
            featureInfo = GetFeatureInformation(feature.FeatureId);
        }
        catch (OptionManagerException ex)
        {
            // Only the not-found case becomes a status; an empty product list or any other error
            // is rethrown unchanged.
            if (ex.Message.Contains(constFeatureNotAvailable))
            {
                result.Status = SelectionStatus.CannotBeSelected;
                return result;
            }
            throw;
        }
       
        // Robot-independent features stay on slot 0. Robot features use the caller's robot number
        // unchecked, so 0 puts a robot feature on slot 0 and values above 4 throw when indexing.
        int robotNumber = 0;

        if (featureInfo.Classification == FeatureType.RobotFeature)
        {
            robotNumber = feature.RobotNumber;

            // When the license limit is used up, the outcome depends only on whether this robot or
            // slot 0 already has the feature; in both cases the method returns without adding
            // anything.
            if (IsExclusive(feature.FeatureId))
            {
                if (IsAlreadyExclusiveFeatureSetted(feature.FeatureId, robotNumber))
                {
                    result.Status = SelectionStatus.CannotBeSelected;
                    return result;
                }
                result.Status = SelectionStatus.SelectionSuccess;
                return result;
            }

            // MaximumUsage is nullable; .Value throws InvalidOperationException for a robot
            // feature whose manifest leaves it empty.
            if (IsMaximumUsageReached(feature.FeatureId, featureInfo.MaximumUsage.Value))
            {
                result.Status = SelectionStatus.MaximumUsageReached;
                return result;
            }
        }

        // Checks the target slot and slot 0, so a feature already on slot 0 is refused for every
        // robot.
        if (IsAlreadyExclusiveFeatureSetted(feature.FeatureId, robotNumber))
        {
            result.Status = SelectionStatus.CannotBeSelected;
            return result;
        }            

        // Get conflictnames
        IEnumerable<string> conflictFeatures = GetConflictFeatures(feature.FeatureId, robotNumber);        

        // Only conflicting features that are currently selected are reported; the selection is not
        // changed on this path.
        if (conflictFeatures.Count() != 0)
        {
            result.Status = SelectionStatus.ConflictsExists;
            result._conflictFeatures.AddRange(conflictFeatures.ToList());

            return result;
        }
                
        Dependency dependenceFeatures = GetDependencyList(feature.FeatureId);

        if (dependenceFeatures != null)
        {
            result.Status = SelectionStatus.DependencySatisfied;
            result._andFeatures.AddRange(dependenceFeatures.DependencyAndFeatures);
            result._orFeatures.AddRange(dependenceFeatures.DependencyORFeatures);
            // The feature is added before returning, and the reported AND and OR lists are the
            // whole rule, including parts that are already selected.
            selectionDB[robotNumber].Add(feature);

            return result;
        }

        selectionDB[robotNumber].Add(feature);
        result.Status = SelectionStatus.CannotBeSelected;

        return result;
    }

    /// <summary>
    /// Returns the first manifest's dependency rule for the id, or null. Unlike GetDependency it
    /// ignores the current selection and does not validate the id.
    /// </summary>
    public Dependency GetDependencyList(string featureId)
    {
        Dependency dependenciesList = null;

        foreach (ProductManifestReader productInfoStructure in productsInfoDB)
        {
            Dependency dependency = productInfoStructure.RulesInfo.GetDependency(featureId);

            if (dependency != null)
            {
                dependenciesList = dependency;
                break;
            }
        }

        return dependenciesList;
    }

    /// <summary>
    /// Main selection path. It checks the id, license, robot number, exclusivity, usage, repeats
    /// and conflicts, each returning or throwing early. If the feature has an unmet dependency it
    /// builds candidate dependency selections: a single candidate is applied here, and several are
    /// returned for SetFeature(DependencySelection) while the feature itself is added. Without an
    /// unmet dependency the feature is simply added.
    /// </summary>
    public SelectionItems SetFeature(Feature feature)
    {        
        if (feature == null || string.IsNullOrEmpty(feature.FeatureId))
        {
            throw new ArgumentException("Invalid Input");
        }
        
        SelectionItems result = new SelectionItems();                

        FeatureInformation featureInfo = null;
        try
        {
            featureInfo = GetFeatureInformation(feature.FeatureId);
        }
        catch (OptionManagerException ex)
        {
            if (ex.Message.Contains(constFeatureNotAvailable))
            {
                result.Status = SelectionStatus.CannotBeSelected;
                return result;
            }
            throw;
        }

        // The license only matters when the feature is marked as requiring one; a missing license
        // is an exception here, not a status.
        if (licenseManagerObject.HasLicense(feature.FeatureId) == false)
        {
            if (featureInfo.IsRequiresLicense)
            {
                throw new OptionManagerException("License is required to select " + featureInfo.Name + " Feature");
            }
        }

        int robotNumber = 0;
        if (featureInfo.Classification == FeatureType.RobotFeature)
        {
            // Unlike SelectFeature, robot features must carry a non-zero robot number.
            if (feature.RobotNumber == 0)
            {
                throw new ArgumentException("For selecting Robot Feature, Robot Number is Mandatory");
            }

            robotNumber = feature.RobotNumber;

            if (IsExclusive(feature.FeatureId))
            {
                if (IsAlreadyExclusiveFeatureSetted(feature.FeatureId, robotNumber))
                {
                    result.Status = SelectionStatus.CannotBeSelected;
                    return result;
                }                
                result.Status = SelectionStatus.SelectionSuccess;
                return result;
            }

            if (IsMaximumUsageReached(feature.FeatureId, featureInfo.MaximumUsage.Value))
            {
                result.Status = SelectionStatus.MaximumUsageReached;
                return result;
            }
        }

        // Compares both the id and the Feature's own RobotNumber property, searching every slot.
        if (IsFeatureAlreadySelected(feature, robotNumber))
        {
            result.Status = SelectionStatus.CannotBeSelected;
            return result;
        }

        // Get conflictnames
        ICollection<string> conflictFeatures = GetConflictFeatures(feature.FeatureId, robotNumber);

        // Conflicts count only when the conflicting feature is selected for this robot or on slot
        // 0. Each is returned as a Feature with robot number 0 for robot-independent ids and this
        // robot's number otherwise.
        if (conflictFeatures.Count != 0)
        {
            result.Status = SelectionStatus.ConflictsExists;

            // Get conflicting feature list and its selection databse
            foreach (string conflictFeatureId in conflictFeatures)
            {
                FeatureInformation information = GetFeatureInformation(conflictFeatureId);

                if (information.Classification == FeatureType.NonRobotFeature)
                {
                    Feature conflictFeature = new Feature(conflictFeatureId, 0);
                    result.ConflictFeatures.Add(conflictFeature);
                }
                else
                {
                    Feature conflictFeature = new Feature(conflictFeatureId, robotNumber);
                    result.ConflictFeatures.Add(conflictFeature);                    
                }
            }

            // Single-conflict case: the ids that SelectionHelper.GetDependentFeatureIds collects
            // for the conflicting feature are narrowed to those selected here, other than the
            // conflicting one. If exactly one remains and a rule for it in any manifest lists the
            // requested feature among its OR options, the requested feature is added to this
            // robot's slot while the conflicting one stays. The status is still ConflictsExists.
            if (result.ConflictFeatures.Count == 1)
            {
                List<string> updatedconflictFeatures = new List<string>();
                List<string> conflictList = new List<string>();

                SelectionHelper.GetDependentFeatureIds(result.ConflictFeatures.FirstOrDefault().FeatureId, this, updatedconflictFeatures, robotNumber);

                foreach (string id in updatedconflictFeatures)
                {                    
                    if (id != result.ConflictFeatures.FirstOrDefault().FeatureId)
                    {
                        if (IsAlreadyExclusiveFeatureSetted(id, robotNumber))
                        {
                            conflictList.Add(id);
                        }
                    }
                }

                if (conflictList.Count == 1)
                {
                    foreach (ProductManifestReader productInfoStructure in productsInfoDB)
                    {
                        Dependency dependency = productInfoStructure.RulesInfo.GetDependency(conflictList.FirstOrDefault());

                        if (dependency != null)
                        {
                            if (dependency.DependencyORFeatures.Contains(feature.FeatureId))
                            {
                                selectionDB[robotNumber].Add(feature);                               
                                break;
                            }
                        }                        
                    }
                }                
            }
            return result;
        }
                        
        // Same first match as the lookup at the start of the method.
        FeatureInformation selectedFeatureInfo = GetFeatureInformation(feature.FeatureId);
        FeatureVM RootFeature = new FeatureVM();
        
        RootFeature.DisplayName = selectedFeatureInfo.Name;
        RootFeature.ID = selectedFeatureInfo.Id;

        // Building the view tree walks every AND and OR dependency recursively through
        // GetFeatureInformation, so a dependency id missing from all manifests throws here before
        // the selection is touched.
        AddRootFeatures(RootFeature, feature.FeatureId);

        List<Stack<Feature>> DependencyOptionList = new List<Stack<Feature>>();

        // Ids starting with Int skip this walk. For the others, GetDependentOption likewise looks
        // up each reachable dependency and throws for ids no manifest defines.
        if (!feature.FeatureId.StartsWith("Int")) 
        {
            Dictionary<string, List<string>> parentChildMapping = new Dictionary<string, List<string>>();

            List<Queue<string>> queueList = new List<Queue<string>>();

            GetDependentOption(feature.FeatureId, robotNumber, ref parentChildMapping, ref queueList,
                               ref DependencyOptionList);
        }

        // GetDependency returns the rule only when it is unmet for this robot, so a feature whose
        // AND parts and one OR part are already selected falls through to the plain add below.
        Dependency dependecyfeatures = GetDependency(feature.FeatureId, robotNumber);

        if (dependecyfeatures != null)
        {
            // Ids with the Int or Rsl prefix get one candidate: the chain from this feature down
            // to the Int feature that GetParentDependentFeature finds selected. Other ids take
            // every candidate SelectionHelper.GetDependencySelections builds, and that call
            // replaces result, status included.
            if (feature.FeatureId.StartsWith("Int") || feature.FeatureId.StartsWith("Rsl"))
            {
                DependencySelection dependencySelection = TransformDependencyORFeatures(feature.FeatureId, robotNumber);

                if (dependencySelection != null)
                {                
                    result.DependencySelections.Add(dependencySelection);                                
                    result.Status = SelectionStatus.DependencySatisfied;
                }
            }
            else
            {
                result = SelectionHelper.GetDependencySelections(this, dependecyfeatures, robotNumber);
            }

            // Having no candidate at all is an error, not a status.
            if (result.DependencySelections.Count == 0)
            {
                throw new OptionManagerException("Dependency Features does not exist for :" + selectedFeatureInfo.Name + ", module not found");
            }

            // Update selectionDB with transformed dependent features and the current feature.
            SelectionItems finalListOfSelctions = RestoreDependencyORFeatures(result, robotNumber);

            // RestoreDependencyORFeatures has expanded each candidate with its members' AND parts
            // and first usable OR option. With exactly one candidate the method decides on its
            // own: if every other member is already selected it returns CannotBeSelected without
            // adding anything; otherwise it adds all members to this robot's slot and returns the
            // expanded list.
            if (finalListOfSelctions.DependencySelections.Count == 1)
            {
                Stack<Feature> drFeatureList = new Stack<Feature>();

                // isValid stays true only while each member other than the requested feature is
                // already selected: on slot 0 for robot-independent members, otherwise on the
                // member's own robot number or on slot 0.
                bool isValid = true;

                foreach (Feature dependecyFeature in finalListOfSelctions.DependencySelections.FirstOrDefault().Selection)
                {
                    drFeatureList.Push(dependecyFeature);

                    if (dependecyFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) != feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        bool isContain = false;

                        if (GetFeatureInformation(dependecyFeature.FeatureId).Classification == FeatureType.NonRobotFeature)
                        {
                            if (IsAlreadyExclusiveFeatureSetted(dependecyFeature.FeatureId, 0))
                            {
                                isContain = true;                                    
                            }
                        }
                        else
                        {
                            if (IsAlreadyExclusiveFeatureSetted(dependecyFeature.FeatureId, dependecyFeature.RobotNumber))
                            {
                                isContain = true;
                            }
                        }

                        if (!isContain)
                        {
                            isValid = false;
                        }
                    }                              
                }

                if (isValid)
                {
                    result.Status = SelectionStatus.CannotBeSelected;
                    return result;
                }

                if (drFeatureList.Count == finalListOfSelctions.DependencySelections.FirstOrDefault().Selection.Count)
                {
                    // Members go to this robot's slot whatever their classification, skipping
                    // those the slot already holds by Feature equality.
                    foreach (Feature dependecyFeature in drFeatureList)
                    {
                        if (!selectionDB[robotNumber].Contains(dependecyFeature))
                        {
                            selectionDB[robotNumber].Add(dependecyFeature);                                
                        }
                    }

                    // The requested feature is added last, and not at all if slot 0 already holds
                    // it.
                    if (!selectionDB[robotNumber].Contains(feature))
                    {
                        if (!IsAlreadyExclusiveFeatureSetted(feature.FeatureId, 0))
                        {
                            selectionDB[robotNumber].Add(feature);
                        }
                    }

                    // The returned object is the expanded list, carrying the status of the earlier
                    // result.
                    finalListOfSelctions.Status = result.Status;
                    return finalListOfSelctions;
                }
            }

            // Several candidates: the requested feature is added now, to slot 0 if it is
            // robot-independent. The candidates are returned for the caller to apply with
            // SetFeature(DependencySelection).
            if (!selectionDB[robotNumber].Contains(feature))
            {
                if (featureInfo.Classification == FeatureType.NonRobotFeature && !selectionDB[0].Contains(feature))
                {
                    selectionDB[0].Add(feature);
                }
                else
                {
                    selectionDB[robotNumber].Add(feature);
                }
            }

            return finalListOfSelctions;
        }
        else if (featureInfo.Classification == FeatureType.NonRobotFeature)
        {
            // No unmet dependency: a robot-independent feature goes to slot 0 unless it is already
            // present there or selected, and a robot feature goes to its robot's slot.
            if (!selectionDB[0].Contains(feature) && !IsAlreadyExclusiveFeatureSetted(feature.FeatureId, 0))
            {
                selectionDB[0].Add(feature);
            }
        }
        else
        {
            if (!selectionDB[robotNumber].Contains(feature))
            {
                selectionDB[robotNumber].Add(feature);
            }
        }

        // This path reports CannotBeSelected whether or not the add above took place.
        result.Status = SelectionStatus.CannotBeSelected;

        return result;
    }

    /// <summary>
    /// Sets all features of a dependency selection.
    /// </summary>
    /// <param name="dependencySelection">Dependency selection to set.</param>
    /// <returns>Conflicting features that were removed from the selection.</returns>
    public ICollection<Feature> SetFeature(DependencySelection dependencySelection)
    {
        // Applies a candidate as one unit. All members must be licensed, and each member's unmet
        // rule must be satisfied within the candidate. Then selected conflicts are removed and
        // returned, and then members are added. A failed check throws before any removal, but a
        // throw in the add loop leaves earlier conflict removals and adds in place.
        if (dependencySelection == null || dependencySelection.Selection.Count == 0)
        {
            throw new ArgumentException("Invalid Input");
        }

        List<Feature> removedConflictFeatures = new List<Feature>();
        List<string> selectedFeatureIds = new List<string>();

        foreach (Feature feature in dependencySelection.Selection)
        {
            selectedFeatureIds.Add(feature.FeatureId);
        }

        // One unlicensed member that requires a license rejects the whole candidate.
        if (!HasLicense(dependencySelection))
        {
            throw new OptionManagerException("License is not available for the selected features");
        }

        // Check the dependencies of every feature in the selection.
        foreach (Feature feature in dependencySelection.Selection)
        {
            // GetDependency returns null for members whose rule the current selection already
            // meets, so only unmet rules are checked against the candidate.
            FeatureInformation featureInfo = GetFeatureInformation(feature.FeatureId);
            Dependency dependency = GetDependency(feature.FeatureId, feature.RobotNumber);

            if (dependency == null)
            {
                continue;
            }

            // Every AND id must be a member; the test is an exact, case-sensitive match on the ids
            // collected above.
            foreach (string dependencyFeature in dependency.DependencyAndFeatures)
            {
                if (!selectedFeatureIds.Contains(dependencyFeature))
                {
                    throw new OptionManagerException("Dependency feature is not part of the selection: " + dependencyFeature);
                }
            }

            bool isOrDependencyMissing = true;

            foreach (string dependencyFeature in dependency.DependencyORFeatures)
            {
                if (selectedFeatureIds.Contains(dependencyFeature))
                {
                    isOrDependencyMissing = false;
                    break;
                }
            }

            // At least one OR id must be a member when the rule has OR ids. Example: OR list [B,
            // C] with members [A, C] passes; members [A] alone throw.
            if (isOrDependencyMissing && dependency.DependencyORFeatures.Count != 0)
            {
                throw new OptionManagerException("One of the optional dependencies of " + featureInfo.Name + " must be part of the selection");
            }
        }

        // Remove the conflicting features.
        foreach (Feature feature in dependencySelection.Selection)
        {
            // Conflicts are read per member against its robot number. Each id found is recorded
            // with that member's number, even when it is removed from slot 0 as a
            // robot-independent feature.
            ICollection<string> conflictFeatures = GetConflictFeatures(feature.FeatureId, feature.RobotNumber);

            if (conflictFeatures.Count != 0)
            {
                foreach (string conflictFeatureId in conflictFeatures)
                {
                    Feature conflictFeature = new Feature(conflictFeatureId, feature.RobotNumber);
                    removedConflictFeatures.Add(conflictFeature);

                    RemoveFeature(conflictFeatureId, GetFeatureInformation(conflictFeatureId).Classification == FeatureType.NonRobotFeature ? 0 : feature.RobotNumber);
                }
            }
        }

        foreach (Feature feature in dependencySelection.Selection)
        {
            int robotNumber = feature.RobotNumber;
            FeatureInformation featureInfo = GetFeatureInformation(feature.FeatureId);

            // Robot-independent members go to slot 0 regardless of the number they carry.
            if (featureInfo.Classification == FeatureType.NonRobotFeature)
            {
                robotNumber = 0;
            }
            else
            {
                // When the license limit is used up, a member already on this robot or slot 0 is
                // skipped; otherwise the candidate is refused with an exception.
                if (IsExclusive(feature.FeatureId))
                {
                    if (IsAlreadyExclusiveFeatureSetted(feature.FeatureId, robotNumber))
                    {
                        continue;
                    }

                    throw new OptionManagerException("Feature " + featureInfo.Name + " has no free license instance");
                }

                // The usage limit only matters for members not yet selected here;
                // MaximumUsage.Value throws if the manifest leaves it empty.
                if (!IsAlreadyExclusiveFeatureSetted(feature.FeatureId, robotNumber) && IsMaximumUsageReached(feature.FeatureId, featureInfo.MaximumUsage.Value))
                {
                    throw new OptionManagerException("Feature " + featureInfo.Name + " exceeds its maximum usage");
                }
            }

            // Members already present on the slot or on slot 0 are not added twice.
            if (!IsAlreadyExclusiveFeatureSetted(feature.FeatureId, robotNumber))
            {
                selectionDB[robotNumber].Add(feature);
            }
        }

        return removedConflictFeatures;
    }
    
    /// <summary>
    /// Collects the dependent options of a specific feature.
    /// </summary>
    /// <param name="featureId">Feature name.</param>
    /// <param name="selectionDBIndex">selection DBIndex</param>
    internal void GetOptionFeatures(string featureId, int selectionDBIndex)
    {
        // The dictionary, queue list and stack list are created here and dropped on return. What a
        // caller observes is that each AND dependent, and each id reachable from it, is looked up,
        // so a missing one throws.
        Dictionary<string, List<string>> tempDB = new Dictionary<string, List<string>>();

        List<Queue<string>> tempQueueList = new List<Queue<string>>();

        List<Stack<Feature>> tempStackList = new List<Stack<Feature>>();

        Dependency dependency = null;

        // Every manifest holding a rule for the id is walked, not just the first.
        foreach (ProductManifestReader productinfoStructure in productsInfoDB)
        {
            dependency = productinfoStructure.RulesInfo.GetDependency(featureId);

            if (dependency != null)
            {
                foreach (string depedentFeature in dependency.DependencyAndFeatures)
                {
                    GetFeatureInformation(depedentFeature);

                    GetDependentOption(depedentFeature, selectionDBIndex, ref tempDB, ref tempQueueList, ref tempStackList);
                }
            }
        }
    }

    /// <summary>
    /// Depth-first walk from featureId over AND then OR dependencies, using the first manifest rule
    /// found for each id. Children are walked before they are recorded, so deeper features are
    /// collected first. For a feature with a rule it records its child list, a queue of the feature
    /// followed by its direct children, and a matching stack whose top is the last new child. A
    /// feature without a rule returns without recording anything.
    /// </summary>
    private void GetDependentOption(string featureId, int selectionDBIndex, ref Dictionary<string, List<string>> DependentChildFeatures,
        ref List<Queue<string>> queueList, ref List<Stack<Feature>> DependencyOptionList)
    {        
        List<string> childFeatures = new List<string>();

        Queue<string> featureQueue = new Queue<string>();
        Stack<Feature> dependentFeatures = new Stack<Feature>();

        // The root is pushed first, so it sits at the bottom of the stack.
        Feature rootFeature = new Feature(featureId, selectionDBIndex);
        dependentFeatures.Push(rootFeature);
        featureQueue.Enqueue(featureId);

        Dependency dependency = GetDependentFeatureList(featureId, selectionDBIndex);

        if (dependency == null)
        {
            return;
        }

        // Get the And dependency features.
        foreach (string depedentFeature in dependency.DependencyAndFeatures)
        {
            // Only a direct self-reference is skipped; any other repeat is walked again each time
            // it is reached.
            if (featureId != depedentFeature)
            {
                GetDependentOption(depedentFeature, selectionDBIndex, ref DependentChildFeatures, ref queueList, ref DependencyOptionList);
            }
            
            if (!childFeatures.Contains(depedentFeature))
            {
                childFeatures.Add(depedentFeature);
            }

            // The queue acts as the seen-set for this level, so an id listed in both AND and OR
            // appears once in the queue and once in the stack.
            if (!featureQueue.Contains(depedentFeature))
            {
                featureQueue.Enqueue(depedentFeature);

                Feature dependeFeature = new Feature(depedentFeature, selectionDBIndex);
                dependentFeatures.Push(dependeFeature);
            }
        }

        foreach (string depedentFeature in dependency.DependencyORFeatures)
        {
            if (featureId != depedentFeature)
            {
                GetDependentOption(depedentFeature, selectionDBIndex, ref DependentChildFeatures, ref queueList,
                    ref DependencyOptionList);
            }

            if (!childFeatures.Contains(depedentFeature))
            {
                childFeatures.Add(depedentFeature);
            }
           
            if (!featureQueue.Contains(depedentFeature))
            {
                featureQueue.Enqueue(depedentFeature);

                Feature depend = new Feature(depedentFeature, selectionDBIndex);
                dependentFeatures.Push(depend);
            }
        }

        // The first child list recorded for an id is kept.
        if (!DependentChildFeatures.ContainsKey(featureId))
        {
            DependentChildFeatures.Add(featureId, childFeatures);
        }

        // Queue<T> compares by reference, so the queue built in this call is appended on every
        // call that reaches here.
        if (!queueList.Contains(featureQueue))
        {
            queueList.Add(featureQueue);
        }

        DependencyOptionList.Add(dependentFeatures);
        // The whole list is reversed after each append, so its order flips with every recorded
        // feature. Example: recording stacks for B, then C, then A gives [B], then [C, B], then
        // [A, B, C].
        DependencyOptionList.Reverse();
    }

    /// <summary>
    /// Fills the given view node with child nodes for its AND and OR dependencies, recursing into
    /// each, and returns the same node. Its child lists are replaced at the start. Children from
    /// every manifest that has a rule for the id are appended, so two manifests with rules for one
    /// id give the node both sets.
    /// </summary>
    internal FeatureVM AddRootFeatures(FeatureVM RootFeatures, string featureId)
    {
        Dependency dependency = null;

        RootFeatures.AndDepFeatures = new List<FeatureVM>();
        RootFeatures.OrDepFeatures = new List<FeatureVM>();

        FeatureInformation featureInfo = GetFeatureInformation(featureId);

        foreach (ProductManifestReader productinfoStructure in productsInfoDB)
        {
            dependency = productinfoStructure.RulesInfo.GetDependency(featureId);
            if (dependency != null)
            {
                List<FeatureVM> tempList = new List<FeatureVM>();
                List<FeatureVM> tempOrList = new List<FeatureVM>();

                // Get the And dependency features.
                foreach (string depedentFeature in dependency.DependencyAndFeatures)
                {
                    FeatureVM tempRootFeature = null;

                    // Each dependent is looked up before the self-check, so even a self-reference
                    // must name a known feature.
                    FeatureInformation depfeatureInfo = GetFeatureInformation(depedentFeature);

                    if (featureId != depedentFeature)
                    {
                        tempRootFeature = new FeatureVM();

                        tempRootFeature.DisplayName = depfeatureInfo.Name;

                        tempRootFeature.ID = depfeatureInfo.Id;

                        FeatureVM temp = AddRootFeatures(tempRootFeature, depedentFeature);
                        tempList.Add(temp);
                    }
                }

                foreach (FeatureVM temp in tempList)
                {
                    RootFeatures.AndDepFeatures.Add(temp);
                }

                foreach (string depedentFeature in dependency.DependencyORFeatures)
                {
                    FeatureVM tempRootFeature = null;

                    FeatureInformation depfeatureInfo = GetFeatureInformation(depedentFeature);

                    if (featureId != depedentFeature)
                    {
                        tempRootFeature = new FeatureVM();
                        tempRootFeature.DisplayName = depfeatureInfo.Name;
                        tempRootFeature.ID = depfeatureInfo.Id;

                        FeatureVM temp = AddRootFeatures(tempRootFeature, depedentFeature);

                        tempOrList.Add(temp);
                    }
                }

                foreach (FeatureVM temp in tempOrList)
                {
                    RootFeatures.OrDepFeatures.Add(temp);
                }
            }
        }

        return RootFeatures;
    }

    /// <summary>
    /// Builds one candidate for Int and Rsl ids: the path from featureId to the Int feature that
    /// GetParentDependentFeature finds selected on this robot. The path is collected target-first
    /// and pushed onto a stack, so the top is the member nearest featureId, and featureId itself is
    /// not part of it. When no target is found the walk adds nothing and the candidate is empty.
    /// </summary>
    private DependencySelection TransformDependencyORFeatures(string featureId, int robotNumber)
    {
        List<string> tranformedDependencyOption = new List<string>();

        Stack<Feature> currentDependencySelection = new Stack<Feature>();
        string selectedDependencyOption = GetParentDependentFeature(robotNumber);
        bool isOptionFound = false;
        
        TransformDependencyORFeatures(featureId, robotNumber, selectedDependencyOption, ref isOptionFound, ref tranformedDependencyOption);
                                                            
        foreach (string dependencyOption in tranformedDependencyOption)
        {
            Feature dependencyFeature = new Feature(dependencyOption, robotNumber);
            currentDependencySelection.Push(dependencyFeature);
        }        
        
        // The result is a new object even when the selection is empty.
        return new DependencySelection(currentDependencySelection);
    }

    /// <summary>
    /// Collects the dependency features of a feature along the given dependency option.
    /// </summary>
    private void TransformDependencyORFeatures(string featureId, int robotNumber, string dependencyORFeature, ref bool isOptionFound,
                                               ref List<string> tranformedDependencyOption)
    {
        // Searches depth-first, AND list before OR list, for the target id. The shared
        // isOptionFound flag controls the unwinding: when the target is met it is added and
        // flagged, and each caller on the way back adds its own child and breaks. Example: X needs
        // Y, Y needs Z, target Z gives [Z, Y]. The flag stays set across both loops and across
        // sibling calls.
        Dependency featureDependency = GetDependentFeatureList(featureId, robotNumber);

        if (featureDependency == null)
        {
            return;
        }

        foreach (string dependencyFeature in featureDependency.DependencyAndFeatures)
        {
            // The target is taken from the AND list only when it is not yet listed; otherwise the
            // walk descends into it instead.
            if (dependencyORFeature == dependencyFeature && !tranformedDependencyOption.Contains(dependencyFeature))
            {
                tranformedDependencyOption.Add(dependencyFeature);
                isOptionFound = true;
                break;
            }

            TransformDependencyORFeatures(dependencyFeature, robotNumber, dependencyORFeature, ref isOptionFound, ref tranformedDependencyOption);

            if (isOptionFound && !tranformedDependencyOption.Contains(dependencyFeature))
            {
                tranformedDependencyOption.Add(dependencyFeature);
                break;
            }
        }

        foreach (string dependencyFeature in featureDependency.DependencyORFeatures)
        {
            if (dependencyORFeature == dependencyFeature)
            {
                if (!tranformedDependencyOption.Contains(dependencyFeature))
                {
                    tranformedDependencyOption.Add(dependencyFeature);
                    isOptionFound = true;
                    break;
                }
            }

            TransformDependencyORFeatures(dependencyFeature, robotNumber, dependencyORFeature, ref isOptionFound, ref tranformedDependencyOption);

            if (isOptionFound)
            {
                if (!tranformedDependencyOption.Contains(dependencyFeature))
                {
                    tranformedDependencyOption.Add(dependencyFeature);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Collects the transitive AND and OR dependencies of featureId, depth-first in rule order,
    /// using the first manifest rule per id. The Contains test before recursing keeps each id once
    /// and stops cycles. Example: A needs B, and B has OR [C, A], gives [B, C, A]; A appears only
    /// because the cycle leads back to it.
    /// </summary>
    private void GetDependentFeatures(string featureId, int robotnumber, ref List<string> dependenceFeatures)
    {       
        Dependency dependency = GetDependentFeatureList(featureId, robotnumber);

        if (dependency != null)
        {
            foreach (string dependencyFeature in dependency.DependencyAndFeatures)
            {
                if (!dependenceFeatures.Contains(dependencyFeature))
                {
                    dependenceFeatures.Add(dependencyFeature);
                    GetDependentFeatures(dependencyFeature, robotnumber, ref dependenceFeatures);
                }
            }

            foreach (string dependencyFeature in dependency.DependencyORFeatures)
            {
                if (!dependenceFeatures.Contains(dependencyFeature))
                {
                    dependenceFeatures.Add(dependencyFeature);
                    GetDependentFeatures(dependencyFeature, robotnumber, ref dependenceFeatures);
                }
            }
        }
    }

    /// <summary>
    /// Get reverse Dependents
    /// </summary>
    /// <param name="robotNumber">Robot number.</param>
    /// <returns>string of parent dependent features.</returns>
    private string GetParentDependentFeature(int robotNumber)
    {
        // Looks on this robot's slot for a selected Int-prefixed feature whose own rule names
        // another Int-prefixed feature that is also selected, and returns that named id. AND is
        // checked before OR, in slot order. Returns null when there is none. Membership is tested
        // with a new Feature of the selected feature's own RobotNumber, so the match relies on
        // Feature equality.
        string parentDependentFeature = null;

        foreach (Feature selectedFeature in selectionDB[robotNumber])
        {
            if (!selectedFeature.FeatureId.StartsWith("Int"))
            {
                continue;
            }

            // Each selected Int feature is validated by GetDependentFeatureList, so one that no
            // manifest defines throws.
            Dependency dependency = GetDependentFeatureList(selectedFeature.FeatureId, selectedFeature.RobotNumber);

            if (dependency == null)
            {
                continue;
            }

            foreach (string name in dependency.DependencyAndFeatures)
            {
                if (name.StartsWith("Int"))
                {
                    Feature currentFeature = new Feature(name, selectedFeature.RobotNumber);

                    if (selectionDB[selectedFeature.RobotNumber].Contains(currentFeature))
                    {
                        return name;
                    }
                }
            }

            foreach (string name in dependency.DependencyORFeatures)
            {
                if (name.StartsWith("Int"))
                {
                    Feature currentFeature = new Feature(name, selectedFeature.RobotNumber);

                    if (selectionDB[selectedFeature.RobotNumber].Contains(currentFeature))
                    {
                        return name;
                    }
                }
            }
        }

        return parentDependentFeature;
    }

    /// <summary>
    /// Returns the first manifest rule for the id, ignoring the current selection and the robot
    /// number.
    /// </summary>
    private Dependency GetDependentFeatureList(string feature, int robotNumber)
    { 
        if (string.IsNullOrEmpty(feature))
        {
            throw new ArgumentException("Invalid Input");
        }

        // Called for its exception: an id that no manifest defines throws here instead of
        // returning null.
        GetFeatureInformation(feature);

        Dependency extractedDependency = null;

        foreach (ProductManifestReader productinfoStructure in productsInfoDB)
        {
            Dependency dependency = productinfoStructure.RulesInfo.GetDependency(feature);

            if (dependency != null)
            {
                extractedDependency = dependency;
                break;
            }
        }

        return extractedDependency;
    }

    /// <summary>
    /// Walks upward. It adds featureId, then, for each rule in every manifest that names it in its
    /// AND or OR list, notes the rule's owner if it is selected and recurses into that owner. The
    /// recursive call adds its own id on entry, and the Contains test before recursing keeps an
    /// owner from being walked twice.
    /// </summary>
    private void GetReverseDependentFeatures(string featureId, int robotNumber, ref List<string> reverseDependentFeatures)
    {
        reverseDependentFeatures.Add(featureId);

        foreach (ProductManifestReader productinfoStructure in productsInfoDB)
        {
            foreach (Dependency dependency in productinfoStructure.RulesInfo.dependenciesDB)
            {
                // Every rule owner is looked up, including owners of rules unrelated to featureId,
                // so a rule for an unknown feature throws.
                FeatureInformation information = GetFeatureInformation(dependency.FeatureId);

                if (dependency.DependencyAndFeatures.Contains(featureId))
                {
                    if (!reverseDependentFeatures.Contains(dependency.FeatureId))
                    {
                        if (information.Classification == FeatureType.NonRobotFeature)
                        {
                            if (isFeatureAlreadySetted(dependency.FeatureId, 0))
                            {
                                reverseDependentFeatures.Add(dependency.FeatureId);
                            }
                        }
                        else
                        {
                            if (isFeatureAlreadySetted(dependency.FeatureId, robotNumber))
                            {
                                reverseDependentFeatures.Add(dependency.FeatureId);
                            }
                        }

                        GetReverseDependentFeatures(dependency.FeatureId, robotNumber, ref reverseDependentFeatures);
                    }
                }

                if (dependency.DependencyORFeatures.Contains(featureId))
                {
                    if (!reverseDependentFeatures.Contains(dependency.FeatureId))
                    {
                        if (information.Classification == FeatureType.NonRobotFeature)
                        {
                            if (isFeatureAlreadySetted(dependency.FeatureId, 0))
                            {
                                reverseDependentFeatures.Add(dependency.FeatureId);
                            }
                        }
                        else
                        {
                            if (isFeatureAlreadySetted(dependency.FeatureId, robotNumber))
                            {
                                reverseDependentFeatures.Add(dependency.FeatureId);
                            }
                        }

                        GetReverseDependentFeatures(dependency.FeatureId, robotNumber, ref reverseDependentFeatures);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Expands each candidate. Every member is kept, and a member with an unmet rule brings in its
    /// AND ids and its first OR option, plus that option's unmet AND ids. The option is left out if
    /// a feature that conflicts with it is already queued. The queue drops repeats by Feature
    /// equality.
    /// </summary>
    private SelectionItems RestoreDependencyORFeatures(SelectionItems selectionItems, int robotNumber)
    {
        SelectionItems restoredSelections = new SelectionItems();
        // The status is copied from the input so callers keep it.
        restoredSelections.Status = selectionItems.Status;

        foreach (DependencySelection dependencySelection in selectionItems.DependencySelections)
        {
            Queue<Feature> featureQueue = new Queue<Feature>();

            foreach (Feature selectedFeature in dependencySelection.Selection)
            {
                // Rules are read for this method's robot number, not the member's own.
                Dependency dependency = GetDependency(selectedFeature.FeatureId, robotNumber);

                if (dependency == null)
                {
                    if (!featureQueue.Contains(selectedFeature))
                    {
                        featureQueue.Enqueue(selectedFeature);
                    }
                    continue;
                }

                if (!featureQueue.Contains(selectedFeature))
                {
                    featureQueue.Enqueue(selectedFeature);
                }

                if (dependency.DependencyAndFeatures.Count() != 0)
                {
                    foreach (string dependencyFeature in dependency.DependencyAndFeatures)
                    {
                        Feature andFeature = SelectionHelper.CreateFeature(this, dependencyFeature, robotNumber);

                        if (!featureQueue.Contains(andFeature))
                        {
                            featureQueue.Enqueue(andFeature);
                        }
                    }
                }

                if (dependency.DependencyORFeatures.Count() != 0)
                {
                    string firstOrFeature = dependency.DependencyORFeatures.First();

                    // Conflicts are taken from every manifest without regard to the selection, so
                    // only the expanded queue decides whether the option clashes. Example: option
                    // C conflicts with B; if B was queued earlier, C and its AND ids are left out
                    // and no other OR option is tried.
                    ICollection<string> conflictFeatures = GetAllConflictFeatures(firstOrFeature);
                    bool hasConflict = false;

                    if (conflictFeatures.Count != 0)
                    {
                        foreach (string conflictFeatureId in conflictFeatures)
                        {
                            Feature conflictFeature = SelectionHelper.CreateFeature(this, conflictFeatureId, robotNumber);

                            if (featureQueue.Contains(conflictFeature))
                            {
                                hasConflict = true;
                                break;
                            }
                        }
                    }

                    if (!hasConflict)
                    {
                        Feature orFeature = SelectionHelper.CreateFeature(this, firstOrFeature, robotNumber);

                        if (!featureQueue.Contains(orFeature))
                        {
                            featureQueue.Enqueue(orFeature);
                        }

                        Dependency orDependency = GetDependency(firstOrFeature, robotNumber);

                        if (orDependency != null && orDependency.DependencyAndFeatures.Count() != 0)
                        {
                            foreach (string dependencyFeature in orDependency.DependencyAndFeatures)
                            {
                                Feature andFeature = SelectionHelper.CreateFeature(this, dependencyFeature, robotNumber);

                                if (!featureQueue.Contains(andFeature))
                                {
                                    featureQueue.Enqueue(andFeature);
                                }
                            }
                        }
                    }
                }
            }

            // Pushing the queue into a stack reverses it: a queue A, B, C becomes a stack with C
            // on top.
            Stack<Feature> restoredSelection = new Stack<Feature>();

            foreach (Feature queuedFeature in featureQueue)
            {
                restoredSelection.Push(queuedFeature);
            }

            restoredSelections.DependencySelections.Add(new DependencySelection(restoredSelection));
        }

        return restoredSelections;
    }

    /// <summary>
    /// Removes the selection of a feature.
    /// </summary>
    /// <returns>Features that are affected by the removal.</returns>
    public IEnumerable<Feature> UnSetFeature(Feature feature)
    {
        // Removes a feature and works out which other selections are affected. Not everything
        // returned is removed here; UnSetFeature(IEnumerable<Feature>) removes such a list. Int
        // and Rsl ids take a separate path. Other ids go through SelectionHelper, a parent OR
        // check, the list of selected dependency ids and a cleanup of internal AND dependencies.
        if (feature == null || string.IsNullOrEmpty(feature.FeatureId))
        {
            throw new ArgumentException("Invalid Input");
        }

        FeatureInformation featureinfo = GetFeatureInformation(feature.FeatureId);

        int robotNumber = 0;

        if (featureinfo.Classification == FeatureType.RobotFeature)
        {
            if (feature.RobotNumber == 0)
            {
                throw new ArgumentException("For selecting Robot Feature, Robot Number is Mandatory");
            }

            robotNumber = feature.RobotNumber;
        }

        List<Feature> reverseDependentFeatures = new List<Feature>();
        List<string> dependenceFeatures = new List<string>();
        List<string> childFeatures = new List<string>();
        bool isOptionFound = false;

        // Int and Rsl path: every transitive dependency except the selected Int target is removed
        // from this robot's slot. The requested feature plus the path to the target, minus the
        // target, are returned. The requested feature itself stays selected on this path.
        if (feature.FeatureId.StartsWith("Int") || feature.FeatureId.StartsWith("Rsl"))
        {
            // Get Reverse Dependent Features
            string reverseDependentFeature = GetParentDependentFeature(robotNumber);

            TransformDependencyORFeatures(feature.FeatureId, robotNumber, reverseDependentFeature, ref isOptionFound, ref dependenceFeatures);
            GetDependentFeatures(feature.FeatureId, robotNumber, ref childFeatures);

            foreach (string childFeature in childFeatures)
            {
                if (reverseDependentFeature != childFeature)
                {
                    RemoveFeature(childFeature, robotNumber);
                }
            }

            if (dependenceFeatures.Contains(reverseDependentFeature))
            {
                dependenceFeatures.Remove(reverseDependentFeature);
            }

            reverseDependentFeatures.Add(feature);

            foreach (string dependenceFeature in dependenceFeatures)
            {
                reverseDependentFeatures.Add(new Feature(dependenceFeature, robotNumber));
            }

            return reverseDependentFeatures;
        }

        // Later loops skip entries of dependenceFeatures equal to the requested id.
        SelectionHelper.GetDependentFeatureIds(feature.FeatureId, this, dependenceFeatures, robotNumber);

        Dependency selectedDependency = SelectionHelper.GetFeatureDependency(feature.FeatureId, this, robotNumber);

        if (selectedDependency != null)
        {
            // If the helper returns a rule, its owner's AND dependencies and the owner are taken
            // out of this robot's slot, and the removed Feature objects become the starting
            // content of the returned list.
            RemoveDependencyFeatures(selectedDependency, robotNumber, out reverseDependentFeatures);
        }

        List<string> parentFeatures = new List<string>();

        foreach (string dependenceFeature in dependenceFeatures)
        {
            if (dependenceFeature != feature.FeatureId)
            {
                if (IsAlreadyExclusiveFeatureSetted(dependenceFeature, robotNumber))
                {
                    parentFeatures.Add(dependenceFeature);
                }
            }
        }

        // When exactly one other dependency id is still selected and a rule for it in any manifest
        // has one of its OR options selected, only the requested feature is removed and the list
        // built so far is returned.
        if (parentFeatures.Count == 1)
        {
            foreach (ProductManifestReader productinfoStructure in productsInfoDB)
            {
                Dependency dependency = productinfoStructure.RulesInfo.GetDependency(parentFeatures.FirstOrDefault());

                if (dependency != null)
                {
                    bool isOrFeatureSet = false;

                    foreach (string orFeature in dependency.DependencyORFeatures)
                    {
                        if (IsAlreadyExclusiveFeatureSetted(orFeature, robotNumber))
                        {
                            isOrFeatureSet = true;
                        }
                    }

                    if (isOrFeatureSet)
                    {
                        RemoveFeature(feature.FeatureId, robotNumber);
                        return reverseDependentFeatures;
                    }
                }
            }
        }

        // Collects the selected entries for each dependency id: slot 0 for robot-independent ids,
        // each robot slot 1 to 4 when removing at robot 0, otherwise this robot's slot.
        // IsAlreadyExclusiveFeatureSetted also accepts slot 0, so robot ids found there are
        // reported with the robot number being asked about.
        foreach (string dependenceFeature in dependenceFeatures)
        {
            if (GetFeatureInformation(dependenceFeature).Classification == FeatureType.NonRobotFeature)
            {
                if (IsAlreadyExclusiveFeatureSetted(dependenceFeature, 0))
                {
                    reverseDependentFeatures.Add(new Feature(dependenceFeature, 0));
                }
            }
            else if (robotNumber == 0)
            {
                for (int robotCounter = 1; robotCounter < selectionDB.Length; robotCounter++)
                {
                    if (IsAlreadyExclusiveFeatureSetted(dependenceFeature, robotCounter))
                    {
                        reverseDependentFeatures.Add(new Feature(dependenceFeature, robotCounter));
                    }
                }
            }
            else
            {
                if (IsAlreadyExclusiveFeatureSetted(dependenceFeature, robotNumber))
                {
                    reverseDependentFeatures.Add(new Feature(dependenceFeature, robotNumber));
                }
            }
        }

        bool isFeatureRemoved = false;

        // If the only affected entry is the requested feature, it is removed here and the list is
        // cleared, so the caller gets nothing further to remove.
        if (reverseDependentFeatures.Count() == 1)
        {
            foreach (Feature reverseDependentFeature in reverseDependentFeatures)
            {
                if (reverseDependentFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    RemoveFeature(feature.FeatureId, robotNumber);
                    isFeatureRemoved = true;
                    break;
                }
            }
        }

        if (isFeatureRemoved)
        {
            reverseDependentFeatures.Clear();
        }

        Dependency featureDependency = null;

        foreach (ProductManifestReader productinfoStructure in productsInfoDB)
        {
            Dependency dependency = productinfoStructure.RulesInfo.GetDependency(feature.FeatureId);
            if (dependency != null)
            {
                featureDependency = dependency;
                break;
            }
        }

        if (featureDependency != null && featureDependency.DependencyAndFeatures.Count() != 0)
        {
            foreach (string dependencyFeature in featureDependency.DependencyAndFeatures)
            {
                if (!GetFeatureInformation(dependencyFeature).IsInternal)
                {
                    continue;
                }

                List<string> parentDependencyList = new List<string>();

                foreach (ProductManifestReader productinfoStructure in productsInfoDB)
                {
                    foreach (Dependency dependency in productinfoStructure.RulesInfo.dependenciesDB)
                    {
                        if (!dependency.DependencyAndFeatures.Contains(dependencyFeature) && !dependency.DependencyORFeatures.Contains(dependencyFeature))
                        {
                            continue;
                        }

                        if (robotNumber != 0)
                        {
                            if (IsAlreadyExclusiveFeatureSetted(dependency.FeatureId, robotNumber))
                            {
                                parentDependencyList.Add(dependency.FeatureId);
                            }

                            if (IsAlreadyExclusiveFeatureSetted(dependency.FeatureId, 0))
                            { 
                                parentDependencyList.Add(dependency.FeatureId);
                            }
                        }
                        else
                        {
                            if (IsAlreadyExclusiveFeatureSetted(dependency.FeatureId, 0))
                            {
                                parentDependencyList.Add(dependency.FeatureId);
                            }
                        }
                    }
                }

                if (parentDependencyList.Count() != 0)
                {
                    continue;
                }

                if (robotNumber != 0)
                {
                    if (IsAlreadyExclusiveFeatureSetted(dependencyFeature, robotNumber))
                    {
                        RemoveFeature(dependencyFeature, robotNumber);
                    }

                    if (IsAlreadyExclusiveFeatureSetted(dependencyFeature, 0))
                    {
                        RemoveFeature(dependencyFeature, 0);
                    }
                }
                else
                {
                    if (IsAlreadyExclusiveFeatureSetted(dependencyFeature, 0))
                    {
                        RemoveFeature(dependencyFeature, 0);
                    }
                }
            }
        }

        // Distinct relies on Feature equality to drop repeats gathered in the different steps.
        return reverseDependentFeatures.Distinct();
    }        

    /// <summary>
    /// Removes each listed feature in order. Robot features need a non-zero robot number, and an
    /// exception stops the loop with the earlier removals kept.
    /// </summary>
    public void UnSetFeature(IEnumerable<Feature> reverseDependencies)
    {
        foreach (Feature feature in reverseDependencies)
        {
            FeatureInformation featureinfo = GetFeatureInformation(feature.FeatureId);
            int robotNumber = 0;

            if (featureinfo.Classification == FeatureType.RobotFeature)
            {
                if (feature.RobotNumber == 0)
                {
                    throw new ArgumentException("For selecting Robot Feature, Robot Number is Mandatory");
                }

                robotNumber = feature.RobotNumber;
            }

            RemoveFeature(feature.FeatureId, robotNumber);            
        }
    }

    /// <summary>
    /// Remove Selection of features
    /// </summary>
    private void RemoveFeature(string featureId, int robotNumber)
    {
        // Removes the first case-insensitive match only. The break right after Remove matters:
        // changing a List<T> during its foreach makes the next step throw
        // InvalidOperationException.
        foreach (Feature existFeature in selectionDB[robotNumber])
        {
            if (existFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                if (selectionDB[robotNumber].Contains(existFeature))
                {
                    selectionDB[robotNumber].Remove(existFeature);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// If the rule's owner is selected, every entry of its AND ids is removed from this robot's
    /// slot. The owner itself is then removed whether or not that test passed. With robot number 0
    /// the owner test looks at all slots, but removal touches slot 0 alone. Any failure is rethrown
    /// as OptionManagerException carrying the original message text.
    /// </summary>
    private void RemoveDependencyFeatures(Dependency dependency, int robotNumber, out List<Feature> removedFeatures)
    {
        string featureId = dependency.FeatureId;
        removedFeatures = new List<Feature>();

        try
        {
            if (isFeatureAlreadySetted(featureId, robotNumber))
            {
                foreach (string dependencyFeature in dependency.DependencyAndFeatures)
                {
                    // Iterating over a ToList copy lets entries be removed from the slot mid-loop.
                    foreach (Feature selectedFeature in selectionDB[robotNumber].ToList())
                    {
                        if (selectedFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == dependencyFeature.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                        {
                            if (selectionDB[robotNumber].Contains(selectedFeature))
                            {
                                selectionDB[robotNumber].Remove(selectedFeature);
                                removedFeatures.Add(selectedFeature);
                            }
                        }
                    }
                }
            }

            foreach (Feature selectedFeature in selectionDB[robotNumber].ToList())
            {
                if (selectedFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    if (selectionDB[robotNumber].Contains(selectedFeature))
                    {
                        selectionDB[robotNumber].Remove(selectedFeature);
                        removedFeatures.Add(selectedFeature);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw new OptionManagerException("Failed to remove the dependency features: " + ex.Message);
        }
    }

    /// <summary>
    /// Get the dependency of a feature that is not fulfilled by the current selection.
    /// </summary>
    /// <param name="feature">Feature Name</param>
    /// <returns>Dependency or null when fulfilled</returns>
    internal Dependency GetDependency(string feature, int selectionDBIndex)
    {     
        if (string.IsNullOrEmpty(feature))
        {
            throw new ArgumentException("Invalid Input");
        }

        FeatureInformation featureInfo = GetFeatureInformation(feature);

        // Robot-independent features are judged on slot 0 whatever number was passed.
        if (featureInfo.Classification == FeatureType.NonRobotFeature)
        {
            selectionDBIndex = 0;
        }

        Dependency extractedDependecy = null;

        // Uses the first manifest that has a rule; rules for the same id in later manifests are
        // not consulted.
        foreach (ProductManifestReader productinfoStructure in productsInfoDB)
        {
            Dependency dependency = productinfoStructure.RulesInfo.GetDependency(feature);

            if (dependency != null)
            {
                extractedDependecy = dependency;
                break;
            }
        }

        if (extractedDependecy == null)
        {
            return null;
        }

        bool hasOption = false;

        #region Get the And dependency features.

        // The rule is unmet as soon as one AND id is missing. A robot AND id checked from slot 0
        // counts if selected for any robot; otherwise the id must be on this slot or on slot 0.
        foreach (string depedentFeature in extractedDependecy.DependencyAndFeatures)
        {
            FeatureInformation depFeature = GetFeatureInformation(depedentFeature);

            if (depFeature.Classification == FeatureType.RobotFeature && selectionDBIndex == 0)
            {
                hasOption = IsFeatureSetInAnySelection(depedentFeature);
            }
            else
            {
                hasOption = IsAlreadyExclusiveFeatureSetted(depedentFeature, selectionDBIndex);
            }

            if (hasOption == false)
            {
                if (selectionDBIndex != 0 && IsAlreadyExclusiveFeatureSetted(depedentFeature, 0))
                {
                    continue;
                }

                return extractedDependecy;
            }
        }

        #endregion

        hasOption = false;

        #region Get the Or dependency features
        
        // With all AND ids present, the rule is met when any OR id is selected, or when there are
        // no OR ids. Example: rule AND [B], OR [C, D] on robot 2, with B on slot 2 and D on slot
        // 0, returns null; with neither C nor D selected, the rule is returned.
        foreach (string depedentFeature in extractedDependecy.DependencyORFeatures)
        {
            FeatureInformation depFeature = GetFeatureInformation(depedentFeature);

            if (depFeature.Classification == FeatureType.RobotFeature && selectionDBIndex == 0)
            {
                hasOption = IsFeatureSetInAnySelection(depedentFeature);
            }
            else
            {
                hasOption = IsAlreadyExclusiveFeatureSetted(depedentFeature, selectionDBIndex);
            }

            if (hasOption)
            {
                break;
            }

            if (selectionDBIndex != 0)
            {
                if (IsAlreadyExclusiveFeatureSetted(depedentFeature, 0))
                {
                    hasOption = true;
                    break;
                }
            }
        }

        #endregion

        if (hasOption)
        {
            return null;
        }

        if (extractedDependecy.DependencyORFeatures.Count != 0)
        {
            return extractedDependecy;
        }

        return null;
    }

    /// <summary>
    /// Ids of default-selected internal features first, then every selected id from slots 0 to 4,
    /// each once. GetRobotPackages matches media entries against this list.
    /// </summary>
    private List<string> GetInternalFeatureIds()
    {
        List<string> internalFeatures = new List<string>();

        foreach (Feature feature in GetInternalFeatures())
        {
            if (!internalFeatures.Contains(feature.FeatureId))
            {
                internalFeatures.Add(feature.FeatureId);
            }
        }

        foreach (List<Feature> selections in selectionDB)
        {
            foreach (Feature feature in selections)
            {
                if (!internalFeatures.Contains(feature.FeatureId))
                {
                    internalFeatures.Add(feature.FeatureId);
                }
            }
        }

        return internalFeatures;
    }
    
    /// <summary>
    /// True unless a member that requires a license has none; an empty selection gives true. Each
    /// member is looked up, so an unknown id throws.
    /// </summary>
    internal bool HasLicense(DependencySelection dependencySelection)
    {
        foreach (Feature feature in dependencySelection.Selection)
        {
            if (GetFeatureInformation(feature.FeatureId).IsRequiresLicense == false)
            {
                continue;
            }

            if (!licenseManagerObject.HasLicense(feature.FeatureId))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same check as the overload above, for a queue of ids.
    /// </summary>
    internal bool HasLicense(Queue<string> dependencySelection)
    {
        foreach (string feature in dependencySelection)
        {
            if (GetFeatureInformation(feature).IsRequiresLicense == false)
            {
                continue;
            }

            if (!licenseManagerObject.HasLicense(feature))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Takes the listed ids out of the selection and returns the removed Feature objects. At index
    /// 0, robot-independent ids come off slot 0 and robot ids come off every robot slot 1 to 4
    /// where found. At a robot index, robot-independent ids still come off slot 0 and robot ids
    /// only off that robot's slot. Only the first match per slot is removed, and ids not selected
    /// are skipped.
    /// </summary>
    private List<Feature> GetDependentFeaturesList(List<string> DependentFeatures, int selectionDbIndex)
    {
        List<Feature> tempDependentFeaturesList = new List<Feature>();

        foreach (string feature in DependentFeatures)
        {
            bool result = false;
            Feature dependentFeature = null;

            FeatureInformation featureInfo = GetFeatureInformation(feature);

            if (selectionDbIndex == 0)
            {
                if (featureInfo.Classification == FeatureType.NonRobotFeature)
                {
                    foreach (Feature selectedOption in selectionDB[0])
                    {
                        if (selectedOption.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == feature.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                        {
                            result = true;
                            dependentFeature = selectedOption;
                            break;
                        }
                    }

                    if (result == false)
                    {
                        continue;
                    }

                    selectionDB[0].Remove(dependentFeature);
                    tempDependentFeaturesList.Add(dependentFeature);
                    continue;
                }

                for (int robotCounter = 1; robotCounter < selectionDB.Length; robotCounter++)
                {
                    foreach (Feature selectedOption in selectionDB[robotCounter])
                    {
                        if (selectedOption.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == feature.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                        {
                            result = true;
                            dependentFeature = selectedOption;
                            break;
                        }
                    }

                    if (result)
                    {
                        // Removing after the inner foreach has ended does not disturb its
                        // enumeration.
                        selectionDB[robotCounter].Remove(dependentFeature);
                        tempDependentFeaturesList.Add(dependentFeature);
                        result = false;
                        dependentFeature = null;
                    }
                }
                continue;
            }

            if (featureInfo.Classification == FeatureType.NonRobotFeature)
            {
                foreach (Feature selectedOption in selectionDB[0])
                {
                    if (selectedOption.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == feature.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        result = true;
                        dependentFeature = selectedOption;
                        break;
                    }
                }

                if (result == false)
                {
                    continue;
                }

                selectionDB[0].Remove(dependentFeature);
                tempDependentFeaturesList.Add(dependentFeature);
                continue;
            }

            foreach (Feature selectedOption in selectionDB[selectionDbIndex])
            {
                if (selectedOption.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == feature.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    result = true;
                    dependentFeature = selectedOption;
                    break;
                }
            }

            if (result == false)
            {
                continue;
            }

            selectionDB[selectionDbIndex].Remove(dependentFeature);
            tempDependentFeaturesList.Add(dependentFeature);
        }
        return tempDependentFeaturesList;
    }

    /// <summary>
    /// Index 0 means anywhere: every slot is searched. Any other index searches that slot alone,
    /// unlike IsAlreadyExclusiveFeatureSetted, which also looks at slot 0.
    /// </summary>
    internal bool isFeatureAlreadySetted(string featureId, int selectionDBIndex)
    {
        if (selectionDBIndex == 0)
        {
            for (int robotInternalCounter = 0; robotInternalCounter < selectionDB.Length; robotInternalCounter++)
            {
                List<Feature> selections = selectionDB[robotInternalCounter];

                if (selections == null)
                {
                    continue;
                }

                foreach (Feature existFeature in selections)
                {
                    if (existFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        if (selectionDB[selectionDBIndex] == null)
        {
            return false;
        }

        foreach (Feature existFeature in selectionDB[selectionDBIndex])
        {
            if (existFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                return true;
            }
        }

        return false;
    }

    #endregion   

    #region API Utilites

    /// <summary>
    /// Picks, from the given features, those whose id belongs to the loaded product matching pId.
    /// That product is the first in add order with the same name, compared case-insensitively,
    /// whose version passes the HasHigherOrEqualVersion check against pId.Version. The output keeps
    /// the input order; no matching product throws with the name and version in the message.
    /// </summary>
    internal IEnumerable<Feature> GetProductFeatures(ProductId pId, IEnumerable<Feature> allProductSelectedfeatures)
    {
        if (pId == null || allProductSelectedfeatures == null)
        {
            throw new ArgumentException("Invalid input");
        }

        ProductManifestReader product = null;

        foreach (ProductManifestReader info in this.productsInfoDB)
        {
            VersionComparison versionComparison = new VersionComparison(info.ProductInfo.Version, pId.Version);

            if (info.ProductInfo.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture) == pId.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                if (versionComparison.HasHigherOrEqualVersion)
                {
                    product = info;
                    break;
                }
            }
        }

        if (product == null)
        {
            string[] erroMessageContent = new string[5];

            erroMessageContent[0] = "Product: '";
            erroMessageContent[1] = pId.Name;
            erroMessageContent[2] = "' Version: '";
            erroMessageContent[3] = pId.Version.ToString();
            erroMessageContent[4] = "':' Product Does Not Exist in the added products list.";

            throw new OptionManagerException(string.Concat(erroMessageContent));
        }

        List<Feature> processedFeatures = new List<Feature>();

        foreach (Feature feature in allProductSelectedfeatures)
        {
            foreach(FeatureInformation featureInfo in product.FeaturesInfo)
            {
                if (featureInfo.Id.ToLower(System.Globalization.CultureInfo.InvariantCulture) == feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    processedFeatures.Add(feature);
                }
            }
        }
        
        return processedFeatures;
    }

    /// <summary>
    /// Returns false, which AddProduct reports as Product Already Added, when a loaded product has
    /// the same name and its version passes HasHigherOrEqualVersion against the new one. It also
    /// returns false when the new product and a loaded one are both of type robot package, or both
    /// host system interface, with the type compared case-insensitively. With no products loaded it
    /// returns true; a null header is an argument error.
    /// </summary>
    private bool ValidateProductInformation(ProductInformation productInformation)
    {
        if (productInformation == null)
        {
            throw new ArgumentException("Invalid Input");
        }

        foreach(ProductManifestReader productManifest in productsInfoDB)
        {
            VersionComparison versionComparison = new VersionComparison(productManifest.ProductInfo.Version,
                                                                        productInformation.Version);

            if (productManifest.ProductInfo.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture)
                == productInformation.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                if (versionComparison.HasHigherOrEqualVersion)
                {
                    return false;
                }
            }

            // The type rules apply against every loaded product, whatever its name.
            if (productInformation.ProductType.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "robot package")
            {
                if (productManifest.ProductInfo.ProductType.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "robot package")
                {
                    return false;
                }
            }

            if (productInformation.ProductType.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "host system interface")
            {
                if (productManifest.ProductInfo.ProductType.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "host system interface")
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Default-selected internal features of every manifest, each wrapped as a new Feature with
    /// robot number 1 in both classification branches. Manifests listing the same id each
    /// contribute an entry.
    /// </summary>
    internal IEnumerable<Feature> GetInternalFeatures()
    {
        List<Feature> addedInternalFeatures = new List<Feature>();
        
        foreach (ProductManifestReader productManifestReader in productsInfoDB)
        {
            foreach (FeatureInformation information in productManifestReader.FeaturesInfo)
            {
                if (information.IsInternal == true)
                {
                    if (information.isDefaultSelected == true)
                    {
                        Feature feature = null;

                        if (information.Classification == FeatureType.RobotFeature)
                        {
                            feature = new Feature(information.Id, 1);
                            addedInternalFeatures.Add(feature);
                            continue;
                        }
                        else
                        {
                            feature = new Feature(information.Id, 1);
                            addedInternalFeatures.Add(feature);
                            continue;
                        }
                    }
                }
            }
        }

        return addedInternalFeatures;
    }    

    /// <summary>
    /// Returns the ids that conflict with the feature and are currently selected, using conflict
    /// rules from every manifest. An entry containing a hyphen is treated as a family: the text
    /// before the first hyphen is matched against every known feature id. Example: entry Mod-1
    /// expands to Mod-1, Mod-2 and XMod, each reported only if selected. A robot id checked from
    /// index 0 counts if selected on any robot; otherwise it must be on this index or slot 0.
    /// </summary>
    public ICollection<string> GetConflictFeatures(string feature, int selectionDBIndex)
    {
        string[] conflictFeatureInfo;

        List<FeatureInformation> featureCollection = new List<FeatureInformation>();

        foreach (ProductManifestReader productManifest in this.productsInfoDB)
        {
            featureCollection.AddRange(productManifest.FeaturesInfo);
        }

        List<Conflict> conflictDB = new List<Conflict>();

        List<string> collectionOffeatures = new List<string>();

        foreach (ProductManifestReader productinfoStructure in productsInfoDB)
        {
            Conflict conflict = productinfoStructure.RulesInfo.GetConflicts(feature);

            if (conflict != null)
            {
                conflictDB.Add(conflict);
            }
        }

        foreach (Conflict conflict in conflictDB)
        {
            foreach (string conflictname in conflict.ConflictFeatures)
            {
                if (conflictname.Contains("-"))
                {
                    List<string> features = new List<string>();

                    conflictFeatureInfo = conflictname.Split(new char[] { '-' });

                    foreach (FeatureInformation featureInfo in featureCollection)
                    {
                        // Contains is case-sensitive and matches anywhere in the id, not just at
                        // the start.
                        if (featureInfo.Id.Contains(conflictFeatureInfo[0]))
                        {
                            features.Add(featureInfo.Id);
                        }
                    }

                    foreach (string id in features)
                    {
                        try
                        {
                            FeatureInformation addingFeatureInformation = GetFeatureInformation(id);
                            bool isFeatureSet = false;

                            if (addingFeatureInformation.Classification == FeatureType.RobotFeature && selectionDBIndex == 0)
                            {
                                isFeatureSet = IsFeatureSetInAnySelection(id);
                            }
                            else
                            {
                                isFeatureSet = IsAlreadyExclusiveFeatureSetted(id, selectionDBIndex);
                            }

                            if (isFeatureSet)
                            {
                                if (!(collectionOffeatures.Contains(id)))
                                {
                                    collectionOffeatures.Add(id);
                                }
                            }
                        }
                        catch (OptionManagerException ex)
                        {
                            // Any OptionManagerException from the lookup ends the check for this
                            // id alone; both the continue and leaving the catch move on to the
                            // next id.
                            if (ex.Message.Contains(constFeatureNotAvailable))
                            {
                                continue;
                            }
                        }
                    }
                    continue;
                }

                try
                {
                    FeatureInformation addingFeatureInformation = GetFeatureInformation(conflictname);
                    bool isFeatureSet = false;

                    if (addingFeatureInformation.Classification == FeatureType.RobotFeature && selectionDBIndex == 0)
                    {
                        isFeatureSet = IsFeatureSetInAnySelection(conflictname);
                    }
                    else
                    {
                        isFeatureSet = IsAlreadyExclusiveFeatureSetted(conflictname, selectionDBIndex);
                    }

                    if (isFeatureSet)
                    {
                        if (!(collectionOffeatures.Contains(conflictname)))
                        {
                            collectionOffeatures.Add(conflictname);
                        }
                    }
                }
                catch (OptionManagerException ex)
                {
                    if (ex.Message.Contains(constFeatureNotAvailable))
                    {
                        continue;
                    }
                }                
            }
        }       

        return collectionOffeatures;
    }

    /// <summary>
    /// Same expansion as GetConflictFeatures but without the selection test, so it lists every id a
    /// feature could conflict with, hyphen families included, each once.
    /// </summary>
    internal ICollection<string> GetAllConflictFeatures(string feature)
    {
        string[] conflictFeatureInfo;

        List<FeatureInformation> featureCollection = new List<FeatureInformation>();

        foreach (ProductManifestReader productManifest in this.productsInfoDB)
        {
            featureCollection.AddRange(productManifest.FeaturesInfo);
        }

        List<Conflict> conflictDB = new List<Conflict>();

        List<string> collectionOffeatures = new List<string>();

        foreach (ProductManifestReader productinfoStructure in productsInfoDB)
        {
            Conflict conflict = productinfoStructure.RulesInfo.GetConflicts(feature);

            if (conflict != null)
            {
                conflictDB.Add(conflict);
            }
        }

        foreach (Conflict conflict in conflictDB)
        {
            foreach (string conflictname in conflict.ConflictFeatures)
            {
                if (conflictname.Contains("-"))
                {
                    List<string> features = new List<string>();

                    conflictFeatureInfo = conflictname.Split(new char[] { '-' });

                    foreach (FeatureInformation featureInfo in featureCollection)
                    {
                        if (featureInfo.Id.Contains(conflictFeatureInfo[0]))
                        {
                            features.Add(featureInfo.Id);
                        }
                    }

                    foreach (string id in features)
                    {
                        if (!(collectionOffeatures.Contains(id)))
                        {
                            collectionOffeatures.Add(id);
                        }
                    }
                    continue;
                }

                if (!(collectionOffeatures.Contains(conflictname)))
                {
                    collectionOffeatures.Add(conflictname);
                }
            }
        }

        return collectionOffeatures;
    }

    /// <summary>
    /// True when the number of robots 1 to 4 that have this feature selected, counted only for
    /// features requiring a license, has reached the license limit; slot 0 is not counted. Example:
    /// limit 2 with the feature on robots 1 and 3 gives 2 and returns true; on robot 1 alone it
    /// gives 1 and returns false.
    /// </summary>
    private bool IsExclusive(string featureName)
    {        
        int maximumAvailableFeatureInstances = licenseManagerObject.GetLicenseLimit(featureName);

        FeatureInformation featureInfo = GetFeatureInformation(featureName);

        // A limit of 0 returns false, but the feature has already been looked up, so an unknown id
        // throws even then.
        if (maximumAvailableFeatureInstances == 0)
        {
           return false;
        }

        int exclusiveCount = 0;

        // Check for all robots
        for (int robotCounter = 1; robotCounter <= 4; robotCounter++)
        {            
            foreach (Feature feature in selectionDB[robotCounter])
            {
                if (feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureName.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    if (featureInfo.IsRequiresLicense == true)
                    {
                        exclusiveCount++;
                        break;
                    }
                }
            }
        }

        if (exclusiveCount >= maximumAvailableFeatureInstances)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts robots 1 to 4 whose slot holds the id, once per robot, and reports reached when the
    /// count is at least maximumUsage. Example: maximum 2 with the id on robots 1 and 2 gives true,
    /// so a third robot is refused; a maximum of 0 is reached at once.
    /// </summary>
    private bool IsMaximumUsageReached(string featureId, int maximumUsage)
    {
        int usageCount = 0;

        for (int robotCounter = 1; robotCounter < selectionDB.Length; robotCounter++)
        {
            foreach (Feature feature in selectionDB[robotCounter])
            {
                if (feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    usageCount++;
                    break;
                }
            }
        }

        if (usageCount >= maximumUsage)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same count with a strict comparison: maximum 2 needs three robots before it returns true.
    /// </summary>
    private bool IsMaximumUsageExceeded(string featureId, int maximumUsage)
    {
        int usageCount = 0;

        for (int robotCounter = 1; robotCounter < selectionDB.Length; robotCounter++)
        {
            foreach (Feature feature in selectionDB[robotCounter])
            {
                if (feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    usageCount++;
                    break;
                }
            }
        }

        if (usageCount > maximumUsage)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Case-insensitive search of all slots, slot 0 included.
    /// </summary>
    private bool IsFeatureSetInAnySelection(string featureId)
    {
        return selectionDB.Any(selection => selection.Any(selectedFeature =>
            selectedFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Matches the id case-insensitively, and the stored Feature's RobotNumber against the given
    /// Feature's, across all slots. The robotNumber argument is used to index the null test, so it
    /// must be 0 to 4.
    /// </summary>
    private bool IsFeatureAlreadySelected(Feature feature, int robotNumber)
    {
        if (selectionDB[robotNumber] == null)
        {
            return false;
        }

        for (int selectionCounter = 0; selectionCounter < selectionDB.Count(); selectionCounter++)
        {
            foreach (Feature existFeature in selectionDB[selectionCounter])
            {
                if (existFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    if (existFeature.RobotNumber == feature.RobotNumber)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when the id is on the given slot or on slot 0, compared case-insensitively. Most
    /// selection checks use this, so a robot-independent selection on slot 0 counts as present for
    /// every robot.
    /// </summary>
    private bool IsAlreadyExclusiveFeatureSetted(string featureId, int selectionDBIndex)
    {
        if (selectionDB[selectionDBIndex] == null)
        {
            return false;
        }

        foreach (Feature existFeature in selectionDB[selectionDBIndex])
        {
            if (existFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
            {
                return true;
            }
        }

        if (selectionDB[0] != null)
        {
            foreach (Feature existFeature in selectionDB[0])
            {
                if (existFeature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture) == featureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// this Methode is used to get package Matching for the Added features and Platform Type.
    /// </summary>
    /// <param name="id">Search string</param>
    /// <returns>Robot Package Name</returns>
    public string GetRobotPackage(string id, Platform platformType)
    {
        // Slots 1 to 3 get the three accepted platforms. Slot 0 keeps the enum's default value,
        // which therefore passes the check as well.
        Platform[] platformTypes = new Platform[4];
        
        platformTypes[1] = Platform.OmniCore;
        platformTypes[2] = Platform.IRC5;
        platformTypes[3] = Platform.IRC5Compact;

        if (platformTypes.Contains(platformType) == false || string.IsNullOrEmpty(id))
        {
            throw new ArgumentException("Invalid input");
        }

        if (productsInfoDB.Count == 0)
        {
            throw new OptionManagerException("Product Info is null");
        }

        foreach (ProductManifestReader productManifst in productsInfoDB)
        {
            foreach (MediaInformationContext mediaContext in productManifst.MediaInfo.MediaContextInfo)
            {
                // The id is matched as a substring of each media entry's feature id, and the first
                // entry in manifest and list order wins.
                if (mediaContext.FeatureId.Contains(id))
                {
                    // An entry that does not list the requested platform is still accepted if it
                    // lists the platform value placed in slot 3 of the check array.
                    if (mediaContext.PlatformTypes.ToList().Contains(platformType) == false)
                    {
                        if (mediaContext.PlatformTypes.Contains(Platform.IRC5Compact) == false)
                        {
                            continue;
                        }                    
                    }
                    return mediaContext.RobotPackageName;
                }
            }
        }

        // No matching entry is an error rather than a null result.
        throw new OptionManagerException("Robot package not found");
    }

    /// <summary>
    /// this Methode is used to get packages Matching for the Added Product Specificaiton.
    /// </summary>
    /// <param name="platformType">Platform type</param>
    /// <returns>List of packages</returns>
    public IEnumerable<string> GetRobotPackages(Platform platformType)
    {
        // Same platform validation as GetRobotPackage.
        Platform[] platformTypes = new Platform[4];

        platformTypes[1] = Platform.OmniCore;
        platformTypes[2] = Platform.IRC5;
        platformTypes[3] = Platform.IRC5Compact;

        if (platformTypes.Contains(platformType) == false)
        {
            throw new ArgumentException("Invalid input");
        }

        if (productsInfoDB.Count == 0)
        {
            throw new OptionManagerException("Product Info is null");
        }

        // Lookup uses the default internal features plus everything selected, compared by exact,
        // case-sensitive id.
        List<string> addedFeatures = GetInternalFeatureIds();

        List<string> robotPackages = new List<string>();

        foreach (ProductManifestReader productInfo in productsInfoDB)
        {
            foreach (MediaInformationContext mediaContext in productInfo.MediaInfo.MediaContextInfo)
            {
                if (addedFeatures.Contains(mediaContext.FeatureId))
                {
                    if (mediaContext.PlatformTypes.ToList().Contains(platformType) == false)
                    {
                        if (mediaContext.PlatformTypes.ToList().Contains(Platform.IRC5Compact) == false)
                        {
                            continue;
                        }                        
                    }

                    // Package names are kept once each, in first-found order.
                    if (robotPackages.Contains(mediaContext.RobotPackageName) == false)
                    {
                        robotPackages.Add(mediaContext.RobotPackageName);
                    }
                }
            }
        }

        return robotPackages;
    }

    /// <summary>
    /// this Methode is used to get Specific Matching for the Added prodcut and its version with Platform Type.
    /// </summary>
    /// <param name="productId">Product ID</param>
    /// <returns>List of packages</returns>
    public IEnumerable<string> GetRobotPackages(Platform platformType, ProductId productId)
    {
        Platform[] platformTypes = new Platform[4];

        platformTypes[1] = Platform.OmniCore;
        platformTypes[2] = Platform.IRC5;
        platformTypes[3] = Platform.IRC5Compact;

        if (platformTypes.Contains(platformType) == false || productId == null)
        {
            throw new ArgumentException("Invalid input");
        }

        if (productsInfoDB.Count == 0)
        {
            throw new OptionManagerException("Product Info is null");
        }

        List<string> addedFeatures = GetInternalFeatureIds();

        List<string> robotPackages = new List<string>();

        foreach (ProductManifestReader productInfo in productsInfoDB)
        {
            VersionComparison versionComparison = new VersionComparison(productInfo.ProductInfo.Version, productId.Version);

            // Unlike GetProductFeatures, the name test is a case-sensitive substring match, and
            // every matching product contributes, not just the first.
            if (productInfo.ProductInfo.Name.Contains(productId.Name))
            {
                if (versionComparison.HasHigherOrEqualVersion)
                {
                    foreach (MediaInformationContext mediaContext in productInfo.MediaInfo.MediaContextInfo)
                    {
                        if (addedFeatures.Contains(mediaContext.FeatureId))
                        {
                            if (mediaContext.PlatformTypes.ToList().Contains(platformType) == false)
                            {
                                if (mediaContext.PlatformTypes.ToList().Contains(Platform.IRC5Compact) == false)
                                {
                                    continue;
                                }
                            }

                            if (robotPackages.Contains(mediaContext.RobotPackageName) == false)
                            {
                                robotPackages.Add(mediaContext.RobotPackageName);
                            }
                        }
                    }
                }
            }
        }

        return robotPackages;
    }

    #endregion
}
}
