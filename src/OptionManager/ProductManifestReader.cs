/*
 * Loads a product manifest XML, from a file path or a MemoryStream, into a reader that holds
 * product, category, feature, rule and media information. Each factory parses the document once
 * and queries it with XPath under /DeploymentItems for the product, categories and features. It
 * then passes the original path or stream, not the parsed navigator, to RulesInformation and
 * MediaInformation. Any exception during loading is rethrown as OptionManagerException with only
 * the message. GetBaseProductManifestFile scans several manifests for the one marked as a base
 * product.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.XPath;

#pragma warning disable 1591

namespace OptionManager
{
    /// <summary>
    /// Instances come only from the static factories, because the parameterless constructor has no
    /// access modifier and so is private.
    /// </summary>
    public class ProductManifestReader
    {
        ProductInformation productInformation;
        RulesInformation rules;
        MediaInformation media;

        /// <summary>
        /// Filled once by a factory; the CategoriesInfo and FeaturesInfo properties hand back these
        /// same lists typed as IEnumerable.
        /// </summary>
        List<CategoryInformation> categories = new List<CategoryInformation>();
        List<FeatureInformation> features = new List<FeatureInformation>();

        public ProductInformation ProductInfo { get { return this.productInformation; } }

        public IEnumerable<CategoryInformation> CategoriesInfo { get { return this.categories; } }

        public IEnumerable<FeatureInformation> FeaturesInfo { get { return this.features; } }

        public RulesInformation RulesInfo { get { return this.rules; } }

        public MediaInformation MediaInfo { get { return this.media; } }

        ProductManifestReader()
        {
        }

        /// <summary>
        /// Builds a reader from a manifest on disk; the path goes to Utility.ReadXmlFile for the
        /// XPath queries and later to the rules and media loaders.
        /// </summary>
        public static ProductManifestReader ProductManifestFileReader(string productManifestFilePath)
        {
            try
            {
                ProductManifestReader reader = new ProductManifestReader();

                IXPathNavigable documentNavigator = null;

                // Create a navigator for the Xml
                documentNavigator = Utility.ReadXmlFile(productManifestFilePath);

                // Now we have got the document Navigator. Parse the document


                // Get the product Information
                reader.productInformation = ProductInformation.GetProductInformation(documentNavigator.CreateNavigator().SelectSingleNode("/DeploymentItems/Product"));

                // Get the category Information
                IEnumerable<CategoryInformation> categoryHolder = CategoryInformation.GetCategoryInformation(documentNavigator.CreateNavigator().Select("/DeploymentItems/Categories/Category"));

                // Copies the returned sequence into the reader's own list, so it is enumerated
                // exactly once, here, while the navigator is in scope.
                foreach (CategoryInformation category in categoryHolder)
                {
                    reader.categories.Add(category);
                }

                // Get the Feature Information
                IEnumerable<FeatureInformation> featureHolder = FeatureInformation.GetFeatureInformation(documentNavigator.CreateNavigator().Select("/DeploymentItems/Features/Feature"));

                foreach (FeatureInformation feature in featureHolder)
                {
                    reader.features.Add(feature);
                }

                // Rules and media receive the file path rather than the navigator already built
                // above.
                reader.rules = RulesInformation.GetConstraintsInformation(productManifestFilePath);

                reader.media = MediaInformation.GetMediaInformation(productManifestFilePath);

                return reader;
            }

            catch (Exception ex)
            {
                // Only ex.Message is passed on, so callers see one exception type for XML, IO or
                // parsing failures, and the original exception object is not carried along.
                throw new OptionManagerException(ex.Message);
            }
        }

        /// <summary>
        /// Same steps as the path overload, except that one MemoryStream instance is handed, in
        /// order, to Utility.ReadXmlFile, RulesInformation and MediaInformation.
        /// </summary>
        public static ProductManifestReader ProductManifestFileReader(MemoryStream productManifest)
        {
            try
            {
                ProductManifestReader reader = new ProductManifestReader();

                IXPathNavigable documentNavigator = null;

                // Create a navigator for the Xml
                documentNavigator = Utility.ReadXmlFile(productManifest);

                // Now we have got the document Navigator. Parse the document

                // Get the product Information
                reader.productInformation = ProductInformation.GetProductInformation(documentNavigator.CreateNavigator().SelectSingleNode("/DeploymentItems/Product"));

                // Get the category Information
                IEnumerable<CategoryInformation> categoryHolder = CategoryInformation.GetCategoryInformation(documentNavigator.CreateNavigator().Select("/DeploymentItems/Categories/Category"));

                foreach (CategoryInformation category in categoryHolder)
                {
                    reader.categories.Add(category);
                }

                // Get the Feature Information
                IEnumerable<FeatureInformation> featureHolder = FeatureInformation.GetFeatureInformation(documentNavigator.CreateNavigator().Select("/DeploymentItems/Features/Feature"));

                foreach (FeatureInformation feature in featureHolder)
                {
                    reader.features.Add(feature);
                }

                reader.rules = RulesInformation.GetConstraintsInformation(productManifest);

                reader.media = MediaInformation.GetMediaInformation(productManifest);
                return reader;
            }

            catch (Exception ex)
            {
                throw new OptionManagerException(ex.Message);
            }
        }

        /// <summary>
        /// Loads ProductInformation for each path in collection order and returns the first whose
        /// ProductType lowercases to "base", so "Base" or "BASE" also match. Returns null for an
        /// empty collection or when none is a base product. Exceptions from loading a manifest are
        /// not caught here.
        /// </summary>
        public static string GetBaseProductManifestFile(ICollection<string> productManifestFiles)
        {
            foreach (string productManifestPath in productManifestFiles)
            {
                ProductInformation info = ProductInformation.GetProductInformation(productManifestPath);
                // Invariant-culture lowercasing keeps the match from depending on the machine's
                // culture settings.
                if (info.ProductType.ToLower(System.Globalization.CultureInfo.InvariantCulture) == "base")
                {
                    return productManifestPath;
                }
            }

            return null;
        }
    }
}
