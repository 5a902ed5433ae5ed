using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Globalization;

namespace OptionManager
{
    /// <summary>
    /// This class is used to fetch the precondition relationships from the manifest files.
    /// </summary>
    public class RulesInformation
    {
        #region Fields

        internal IEnumerable<string> enumFeatures;
        /// <summary>
        /// Stores the dependency information as list of Dependency objects
        /// </summary>
        public List<Dependency> dependenciesDB = new List<Dependency>();

        /// <summary>
        /// Stores the conflict information as list of Conflict objects.
        /// </summary>
        public List<Conflict> conflictsDB = new List<Conflict>();

        #endregion
        #region Constructor
        private RulesInformation() { }
        #endregion
        #region Methods
        /// <summary>
        /// This method is used to fetch the constraint information from the manifest file and store it 
        /// in the class fields(conflictsDB and dependenciesDB)
        /// </summary>
        /// <param name="productManifestFilePath">
        /// Full path of the product manifest file.
        /// </param>
        public static RulesInformation GetConstraintsInformation(String productManifestFilePath)
        {
            try
            {
                IXPathNavigable objNav = Utility.ReadXmlFile(productManifestFilePath);
                return GetConstraintsInformation(objNav);
            }
            catch (Exception ex)
            {
                throw new OptionManagerException(ex.Message);
            }
        }

        /// <summary>
        /// This private method is used in GetConstraintsInformation Method to fetch the constraint information 
        /// from the manifest file and store it in the class fields(conflictsDB and dependenciesDB)
        /// </summary>
        /// <param name="objNav">
        /// Navigable document of the product manifest file.
        /// </param>
        private static RulesInformation GetConstraintsInformation(IXPathNavigable objNav)
        {
            try
            {
                RulesInformation rulesInformation = new RulesInformation();

                rulesInformation.enumFeatures = FeatureInformation.GetFeatures(objNav.CreateNavigator().Select(Strings.FeatureXpath)).ToList<String>();

                foreach (XPathNavigator xmlNodeIterator in objNav.CreateNavigator().Select(Strings.FeatureLogicXPath))
                {
                    String id = xmlNodeIterator.GetAttribute(Strings.AttribFeature, "");
                    if (!String.IsNullOrEmpty(id))
                    {
                        XPathNodeIterator xmlNodeIteratorAndDependent = xmlNodeIterator.Select(Strings.AndXPath);
                        XPathNodeIterator xmlNodeIteratorORDependent = xmlNodeIterator.Select(Strings.ORXPath);
                        List<String> idWithoutStar = new List<String>();
                        int idLength = id.Length;

                        //for rules with features having '*' (containing *)
                        if (id.Contains(Strings.star))
                        {


                            if (id.Substring(idLength - 1) != Strings.star)
                            {
                                throw new OptionManagerException(Strings.FeatureFormatError + id);
                            }
                            String[] wildcardedFullFeatureName = id.Split(Strings.star[0]); // Fully qualified with '*'.
                            //list of features which is to be contained by the dependent or conflicting element
                            //the list of features(the elements of this list) could also be not imported . if so, the dependency cannot come into play.so ignore those


                            foreach (var featurename in rulesInformation.enumFeatures)
                            {
                                if (featurename.Contains(wildcardedFullFeatureName[0]))
                                {
                                    idWithoutStar.Add(featurename);
                                }
                            }
                        }
                        else // without * in the id
                        {
                            idWithoutStar.Add(id);
                        }
                        foreach (String feature in idWithoutStar)//if 'name' attribute doesn't contains a '*' the foreach loop contains only one iteration
                        {
                            //extracting dependency rule
                            if (xmlNodeIteratorAndDependent.Count != 0)
                            {
                                var dependencyFeature = GetDependentorConflictFeatures(feature, xmlNodeIteratorAndDependent, rulesInformation, rulesInformation.enumFeatures, true);
                                int index = 0;
                                bool isExist = false;

                                for (var i = 0; i < rulesInformation.dependenciesDB.Count; i++)
                                {
                                    if (rulesInformation.dependenciesDB[i].FeatureId.ToLower(CultureInfo.InvariantCulture) == feature.ToLower(CultureInfo.InvariantCulture))
                                    {
                                        isExist = true;
                                        break;
                                    }
                                    index++;
                                }
                                if (isExist)
                                {
                                    foreach (String dependencyAndFeature in dependencyFeature.DependencyAndFeatures)
                                    {
                                        rulesInformation.dependenciesDB[index].DependencyAndFeatures.Add(dependencyAndFeature);
                                    }
                                    foreach (String dependencyOrFeature in dependencyFeature.DependencyORFeatures)
                                    {
                                        rulesInformation.dependenciesDB[index].DependencyORFeatures.Add(dependencyOrFeature);
                                    }
                                }
                                else
                                {
                                    rulesInformation.dependenciesDB.Add(dependencyFeature);
                                }
                            }

                            //extracting OR dependency rule

                            if (xmlNodeIteratorORDependent.Count != 0)
                            {
                                var dependencyORFeature = GetDependentorConflictFeatures(feature, xmlNodeIteratorORDependent, rulesInformation, rulesInformation.enumFeatures, false);
                                int index = 0;
                                bool isExist = false;

                                for (var i = 0; i < rulesInformation.dependenciesDB.Count; i++)
                                {
                                    if (rulesInformation.dependenciesDB[i].FeatureId.ToLower(CultureInfo.InvariantCulture) == feature.ToLower(CultureInfo.InvariantCulture))
                                    {
                                        isExist = true;
                                        break;
                                    }
                                    index++;
                                }
                                if (isExist)
                                {
                                    foreach (String dependencyAndFeature in dependencyORFeature.DependencyAndFeatures)
                                    {
                                        rulesInformation.dependenciesDB[index].DependencyAndFeatures.Add(dependencyAndFeature);
                                    }
                                    foreach (String dependencyOrFeature in dependencyORFeature.DependencyORFeatures)
                                    {
                                        rulesInformation.dependenciesDB[index].DependencyORFeatures.Add(dependencyOrFeature);
                                    }
                                }
                                else
                                {
                                    rulesInformation.dependenciesDB.Add(dependencyORFeature);
                                }
                            }
                        }
                    }
                }

                foreach (XPathNavigator navItem in objNav.CreateNavigator().Select(Strings.ConflictXPath))
                {
                    Conflict conflictList = new Conflict();
                    String Id = navItem.GetAttribute(Strings.AttribConflictFeature, "");
                    if (String.IsNullOrEmpty(Id))
                    {
                        conflictList.FeatureId = Strings.EDA_q;
                    }
                    else
                    {
                        conflictList.FeatureId = Id;
                    }
                    XPathNodeIterator xPNIOptions = navItem.Select(Strings.AndXPath);
                    foreach (XPathNavigator xPNNavItemOption in xPNIOptions)
                    {
                        String a = xPNNavItemOption.GetAttribute(Strings.AttribFeature, "");
                        if (a.Contains(Strings.star))
                        {
                            int aLength = a.Length;
                            if (a.Substring(aLength - 1) != Strings.star)
                            {
                                throw new OptionManagerException(Strings.FeatureFormatError + a);
                            }

                            String[] wildcardedFullFeatureName = a.Split(Strings.star[0]); // Fully qualified with '*'.

                            foreach (var featurename in rulesInformation.enumFeatures)
                            {
                                if (featurename.Contains(wildcardedFullFeatureName[0]))
                                {
                                    if (!conflictList.ConflictFeatures.Contains(featurename))
                                    {
                                        conflictList.ConflictFeatures.Add(featurename);
                                    }
                                }
                                else if (!conflictList.ConflictFeatures.Contains(a))
                                {
                                    conflictList.ConflictFeatures.Add(a);
                                }
                            }
                        }
                        else
                        {
                            conflictList.ConflictFeatures.Add(a);
                        }
                    }
                    rulesInformation.conflictsDB.Add(conflictList);
                }
                return rulesInformation;
            }
            catch (Exception e)
            {
                throw new OptionManagerException(e.Message);
            }
        }

        /// <summary>
        /// Extracts Dependency or Conflict Features
        /// </summary>
        private static Dependency GetDependentorConflictFeatures(String feature, XPathNodeIterator nodeIterator, RulesInformation rulesInformation, IEnumerable<String> enumFeatures, Boolean isDependency)
        {
            String strA;
            Boolean hasA = false;
            List<String> StrLDependency = new List<String>();

            Dependency dependencyFeature = new Dependency();
            dependencyFeature.FeatureId = feature;

            foreach (XPathNavigator xmlNodeIteratorDependent in nodeIterator)
            {
                strA = xmlNodeIteratorDependent.GetAttribute(Strings.AttribFeature, "");
                hasA = false;
                if (strA.Contains(Strings.star))
                {
                    var aLength = strA.Length;
                    if (strA.Substring(aLength - 1) != Strings.star)
                    {
                        throw new OptionManagerException(Strings.FeatureFormatError + strA);
                    }

                    String[] wildcardedFullFeatureName = strA.Split(Strings.star[0]); // Fully qualified with '*'.
                    //list of features which is to be contained by the dependent or conflicting element
                    //the list of features(the elements of this list) could also be not imported . if so, the dependency cannot come into play.so ignore those
                    List<string> enumDependentFeatures = new List<string>();


                    foreach (var featurename in enumFeatures)
                    {
                        if (featurename.Contains(wildcardedFullFeatureName[0]))
                        {
                            enumDependentFeatures.Add(featurename);
                        }
                    }

                    //copy features
                    foreach (var item in enumDependentFeatures)
                    {
                        StrLDependency.Add(item);
                    }
                    hasA = true;
                }
                if (!hasA)
                {
                    StrLDependency.Add(strA);
                }
            }
            if (isDependency)
            {
                dependencyFeature.DependencyAndFeatures = StrLDependency;
            }
            else
            {
                dependencyFeature.DependencyORFeatures = StrLDependency;
            }

            return dependencyFeature;
        }

        /// <summary>
        /// This method is used to fetch the constraint information from the manifest file (alternate method) and store it 
        /// in the class fields(conflictsDB and dependenciesDB)
        /// </summary>
        /// <param name="productManifest">
        /// Contents of the product manifest file.
        /// </param>
        public static RulesInformation GetConstraintsInformation(System.IO.MemoryStream productManifest)
        {
            try
            {
                RulesInformation rulesRef = new RulesInformation();
                IXPathNavigable objNav = Utility.ReadXmlFile(productManifest);
                return GetConstraintsInformation(objNav);
            }
            catch (Exception ex)
            {
                throw new OptionManagerException(ex.Message);
            }
        }

        /// <summary>
        /// Searches in the given ICollection whether a Dependency object with given feature ID is available or not.
        /// </summary>
        /// <param name="lstOfObjs">ICollection containing Dependency objects.</param>
        /// <param name="strID">Feature Id of the dependent feature.</param>
        /// <returns>True if Dependency object with given feature ID exists </returns>
        private static Boolean IsMatch(ICollection<Dependency> lstOfObjs, String strID)
        {
            foreach (Dependency dpDepend in lstOfObjs)
            {
                if (dpDepend.FeatureId.ToLower(CultureInfo.InvariantCulture) == strID.ToLower(CultureInfo.InvariantCulture))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a Dependency object for a given feature. 
        /// </summary>
        /// <param name="featureId">Feature Id for which Dependency object is required</param>
        /// <returns>Dependency object if it exists, null otherwise.</returns>
        public Dependency GetDependency(String featureId)
        {
            if (String.IsNullOrEmpty(featureId))
            {
                throw new ArgumentException(Strings.InvalidFeatureID);
            }
            foreach (Dependency objDependency in dependenciesDB)
            {
                if (objDependency.FeatureId.ToLower(CultureInfo.InvariantCulture) == featureId.ToLower(CultureInfo.InvariantCulture))
                {
                    return objDependency;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a Conflict object for a given feature.
        /// </summary>
        /// <param name="featureId">Feature Id for which Conflict object is required</param>
        /// <returns>Conflict object if it exists, null otherwise.</returns>
        public Conflict GetConflicts(String featureId)
        {
            if (String.IsNullOrEmpty(featureId))
            {
                throw new ArgumentException(Strings.InvalidFeatureID);
            }
            List<Conflict> lstConflict = new List<Conflict>();

            foreach (Conflict objConflictX in conflictsDB)
            {
                if (objConflictX.FeatureId.ToLower(CultureInfo.InvariantCulture) == featureId.ToLower(CultureInfo.InvariantCulture))
                {
                    lstConflict.Add(objConflictX);
                    continue;
                }

                if (objConflictX.FeatureId.Contains(Strings.star))
                {
                    String[] wildcardedFullFeatureName = objConflictX.FeatureId.Split(Strings.star[0]); // Fully qualified with '*'.
                    if (featureId.Contains(wildcardedFullFeatureName[0]))
                    {
                        Conflict tempConflict = new Conflict();
                        tempConflict.FeatureId = featureId;
                        foreach (String conflictfeature in objConflictX.ConflictFeatures)
                        {
                            tempConflict.ConflictFeatures.Add(conflictfeature);
                        }
                        lstConflict.Add(tempConflict);
                        continue;
                    }
                }


                foreach (String strValue in objConflictX.ConflictFeatures)
                {
                    if (strValue.Contains(Strings.star))
                    {
                        if (objConflictX.FeatureId.ToLower(CultureInfo.InvariantCulture) != Strings.EDA_qLower)
                        {
                            continue;
                        }
                        String[] wildcardedFullFeatureName = strValue.Split(Strings.star[0]); // Fully qualified with '*'.
                        if (!featureId.Contains(wildcardedFullFeatureName[0]))
                        {
                            continue;
                        }
                        lstConflict.Add(objConflictX);
                        break;
                    }

                    if (strValue.ToLower(CultureInfo.InvariantCulture) == featureId.ToLower(CultureInfo.InvariantCulture))
                    {
                        if (objConflictX.FeatureId.Contains(Strings.star))
                        {
                            var newItem = new List<String>();
                            foreach (String _ in objConflictX.ConflictFeatures)
                            {
                                newItem.Add(_);
                            }
                            String[] wildcardedConflictName = objConflictX.FeatureId.Split(Strings.star[0]); // Fully qualified with '*'.

                            foreach (var featurename in enumFeatures)
                            {
                                if (featurename.Contains(wildcardedConflictName[0]))
                                {
                                    Conflict tempConflict = new Conflict();
                                    tempConflict.FeatureId = Strings.EDA_qLower;
                                    tempConflict.ConflictFeatures = newItem;
                                    tempConflict.ConflictFeatures.Add(featurename);
                                    lstConflict.Add(tempConflict);
                                }
                            }
                            continue;
                        }
                        lstConflict.Add(objConflictX);
                        break;
                    }
                }
            }

            if (lstConflict.Count != 0)
            {
                return MergeConflicts(lstConflict, featureId);
            }
            return null;
        }
        /// <summary>
        /// Merges Conflict objects for a feature id
        /// </summary>
        /// <param name="arrConflict">Array containing conflict objects for a feature.</param>
        /// <param name="strID">Feature Id for which Conflict objects are to be merged.</param>
        /// <returns>Conflict object containing merged information.</returns>
        private Conflict MergeConflicts(IEnumerable<Conflict> arrConflict, String strID)
        {
            Conflict objConflict = new Conflict();
            objConflict.FeatureId = strID;

            foreach (Conflict item in arrConflict)
            {
			   foreach (String itm in item.ConflictFeatures)
			{
				if (itm != strID)
				{
					if (objConflict.ConflictFeatures.Contains(itm))
						continue;
					else
						objConflict.ConflictFeatures.Add(itm);
				}
			}
            }
            return objConflict;
        }
        #endregion
    }
}
