using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;

namespace OptionManager
{
    /// <summary>
    /// OptionManager framework specific configuration information about a product.  This is necessary for the product to be installed.
    /// </summary>
    /// <remarks>
    /// This information is gathered from the product's manifest file and 
    /// contains information that must be present in order to determine
    /// whether a product can be installed.
    /// </remarks>
    public class ProductInformation
    {
        /// <summary>
        /// The product information constructor.
        /// </summary>
        private ProductInformation()
        {
            // Starts empty so the parsers can add without a null check; a manifest with no
            // dependency nodes yields an empty collection, not null.
            ProductDependencyInfo = new List<ProductDependencyInformation>();
        }

        /// <summary>
        /// The product's id.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// The product's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The product's version.
        /// </summary>
        public string Version { get; private set; }

        /// <summary>
        /// The product's version name.
        /// </summary>
        public string VersionName { get; private set; }

        /// <summary>
        /// The product's publisher.
        /// </summary>
        public string Publisher { get; private set; }

        /// <summary>
        /// Product creation date as a string.
        /// </summary>
        public string CreationDate { get; private set; }

        /// <summary>
        /// The product's copyright.
        /// </summary>
        public string Copyright { get; private set; }

        /// <summary>
        /// The url for the company's homepage.
        /// </summary>
        public string CompanyUrl { get; private set; }

        /// <summary>
        /// Application or integration.
        /// </summary>
        public string ProductType { get; private set; }

        /// <summary>
        /// The product's description.
        /// </summary>
        public string ProductDescription { get; private set; }

        /// <summary>
        /// An ICollection of <see cref="ProductDependencyInformation"/> for this product.
        /// </summary>
        public ICollection<ProductDependencyInformation> ProductDependencyInfo { get; private set; }

        /// <summary>
        /// The version of the input product manifest.
        /// </summary>
        public string ProductManifestVersion { get; private set; }

        /// <summary>
        /// Gets the product information by parsing the specified input product manifest file.
        /// </summary>
        /// <param name="productManifestFilePath">Product manifest file path.</param>
        /// <returns>Product information.</returns>
        /// <exception cref="OptionManagerException">When the product manifest cannot be read or parsed.</exception>
        public static ProductInformation GetProductInformation(string productManifestFilePath)
        {
            // Every failure is rethrown as OptionManagerException with only the original message;
            // the original exception is not attached.
            try
            {
                ProductInformation prodInfo = new ProductInformation();

                IXPathNavigable doc = Utility.ReadXmlFile(productManifestFilePath);

                // A missing manifest node makes SelectSingleNode return null, so the call throws
                // here and the whole parse fails.
                prodInfo.ProductManifestVersion =
                    doc.CreateNavigator().SelectSingleNode(ProductManifestConstants.ProductManifestNode).GetAttribute(ProductManifestConstants.ProductManifestNodeVersion, string.Empty);

                // The same null rule applies: without the main product node the next line throws.
                XPathNavigator productNavigator = doc.CreateNavigator().SelectSingleNode(ProductManifestConstants.MainNode);

                // GetAttribute returns an empty string, not null, for a missing attribute, so
                // these properties are never null after a successful parse.
                prodInfo.Name = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeName, string.Empty);
                prodInfo.Version = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeVersion, string.Empty);
                prodInfo.ProductType = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeType, string.Empty);
                prodInfo.Publisher = productNavigator.GetAttribute(ProductManifestConstants.ProductPublisher, string.Empty);
                prodInfo.CreationDate = productNavigator.GetAttribute(ProductManifestConstants.ProductManifestCreationDate, string.Empty);
                prodInfo.Copyright = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeCopyright, string.Empty);
                prodInfo.CompanyUrl = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeCompany, string.Empty);
                prodInfo.VersionName = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeVersionName, string.Empty);
                // When several description nodes exist the last one wins; with none,
                // ProductDescription stays null. InnerXml keeps any markup inside the node.
                foreach (XPathNavigator productDescriptionNode in productNavigator.Select(ProductManifestConstants.ProductNodeDescription))
                {
                    prodInfo.ProductDescription = productDescriptionNode.InnerXml;
                }

                // Product Node Information
                prodInfo.Id = productNavigator.GetAttribute(ProductManifestConstants.DependencyNodeId, string.Empty);

                // ProductDependencyInfo will contain information on individual dependency products
                // 1 or more products will be included in the dependency section
                foreach (XPathNavigator dependencyProduct in doc.CreateNavigator().SelectSingleNode(ProductManifestConstants.MainNode).Select(ProductManifestConstants.DependencyProductNode))
                {
                    ProductDependencyInformation prodDependencyInfo = new ProductDependencyInformation();

                    // Missing dependency attributes become empty strings, so an absent MinVersion
                    // or MaxVersion reads as empty, not null.
                    prodDependencyInfo.Name = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeName, string.Empty);
                    prodDependencyInfo.ProductType = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeProductType, string.Empty);
                    prodDependencyInfo.Id = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeId, string.Empty);
                    prodDependencyInfo.MinVersion = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeMinVersion, string.Empty);
                    prodDependencyInfo.MaxVersion = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeMaxVersion, string.Empty);
                    prodDependencyInfo.Publisher = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodePublisher, string.Empty);

                    // There may or may not be a platform type node.
                    // If it's present, obtain the necessary information.
                    // If not, specify all platforms are supported.
                    string platformType = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodePlatformType, string.Empty);

                    if (!string.IsNullOrEmpty(platformType))
                    {
                        // The value is split on commas only when it contains "{All}"; any other
                        // value, commas included, goes to GetPlatformType whole.
                        if (platformType.Contains("{All}"))
                        {
                            // Parts are not trimmed. Example: "{All},Windows" gives two calls, one
                            // with "{All}" and one with "Windows".
                            string[] platformTypes = platformType.Split(new char[] { ',' });
                            foreach (string pType in platformTypes)
                            {
                                // One PlatformTypes entry is added per part, including the "{All}"
                                // part itself.
                                prodDependencyInfo.PlatformTypes.Add(Utility.GetPlatformType(pType));
                            }
                        }
                        else
                        {
                            // The whole value, commas included, becomes a single platform entry.
                            prodDependencyInfo.PlatformTypes.Add(Utility.GetPlatformType(platformType));
                        }
                    }
                    else
                    {
                        prodDependencyInfo.PlatformTypes.Add(Platform.All);
                    }

                    prodInfo.ProductDependencyInfo.Add(prodDependencyInfo);
                }     
 
                return prodInfo;
            }
            catch (Exception ex)
            {
                // Callers can catch OptionManagerException alone; the type of the original error
                // is not kept.
                throw new OptionManagerException(ex.Message);
            }
        }

        /// <summary>
        /// Gets the product information by parsing the specified input product manifest file.
        /// </summary>
        /// <param name="productManifest">Product manifest memory stream.</param>
        /// <returns>Product information.</returns>
        /// <exception cref="OptionManagerException">When the product manifest cannot be read or parsed.</exception>
        public static ProductInformation GetProductInformation(MemoryStream productManifest)
        {
            // Same parsing as the path overload, reading from the given stream; failures are
            // wrapped the same way.
            try
            {
                ProductInformation prodInfo = new ProductInformation();

                IXPathNavigable doc = Utility.ReadXmlFile(productManifest);

                // Read from the document root; the navigator overload instead looks this node up
                // relative to the product node.
                prodInfo.ProductManifestVersion =
                    doc.CreateNavigator().SelectSingleNode(ProductManifestConstants.ProductManifestNode).GetAttribute(ProductManifestConstants.ProductManifestNodeVersion, string.Empty);

                XPathNavigator productNavigator = doc.CreateNavigator().SelectSingleNode(ProductManifestConstants.MainNode);

                prodInfo.Name = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeName, string.Empty);
                prodInfo.Version = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeVersion, string.Empty);
                prodInfo.ProductType = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeType, string.Empty);
                prodInfo.Publisher = productNavigator.GetAttribute(ProductManifestConstants.ProductPublisher, string.Empty);
                prodInfo.CreationDate = productNavigator.GetAttribute(ProductManifestConstants.ProductManifestCreationDate, string.Empty);
                prodInfo.Copyright = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeCopyright, string.Empty);
                prodInfo.CompanyUrl = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeCompany, string.Empty);
                prodInfo.VersionName = productNavigator.GetAttribute(ProductManifestConstants.ProductNodeVersionName, string.Empty);
                foreach (XPathNavigator productDescriptionNode in productNavigator.Select(ProductManifestConstants.ProductNodeDescription))
                {
                    // The last description node wins, as in the path overload.
                    prodInfo.ProductDescription = productDescriptionNode.InnerXml;
                }

                // Product Node Information
                prodInfo.Id = productNavigator.GetAttribute(ProductManifestConstants.DependencyNodeId, string.Empty);

                // ProductDependencyInfo will contain information on individual dependency products
                // 1 or more products will be included in the dependency section
                foreach (XPathNavigator dependencyProduct in doc.CreateNavigator().SelectSingleNode(ProductManifestConstants.MainNode).Select(ProductManifestConstants.DependencyProductNode))
                {
                    ProductDependencyInformation prodDependencyInfo = new ProductDependencyInformation();

                    prodDependencyInfo.Name = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeName, string.Empty);
                    prodDependencyInfo.ProductType = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeProductType, string.Empty);
                    prodDependencyInfo.Id = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeId, string.Empty);
                    prodDependencyInfo.MinVersion = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeMinVersion, string.Empty);
                    prodDependencyInfo.MaxVersion = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeMaxVersion, string.Empty);
                    prodDependencyInfo.Publisher = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodePublisher, string.Empty);

                    // There may or may not be a platform type node.
                    // If it's present, obtain the necessary information.
                    // If not, specify all platforms are supported.
                    string platformType = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodePlatformType, string.Empty);

                    if (!string.IsNullOrEmpty(platformType))
                    {
                        // Only a value containing "{All}" is split; "Windows,Linux" without it
                        // reaches GetPlatformType as one string.
                        if (platformType.Contains("{All}"))
                        {
                            string[] platformTypes = platformType.Split(new char[] { ',' });
                            foreach (string pType in platformTypes)
                            {
                                prodDependencyInfo.PlatformTypes.Add(Utility.GetPlatformType(pType));
                            }
                        }
                        else
                        {
                            prodDependencyInfo.PlatformTypes.Add(Utility.GetPlatformType(platformType));
                        }
                    }
                    else
                    {
                        prodDependencyInfo.PlatformTypes.Add(Platform.All);
                    }

                    prodInfo.ProductDependencyInfo.Add(prodDependencyInfo);
                }

                return prodInfo;
            }
            catch (Exception ex)
            {
                throw new OptionManagerException(ex.Message);
            }
        }

        /// <summary>
        /// Given an XML navigator positioned at the product node, returns the Product information
        /// </summary>
        /// <param name="productNode"></param>
        /// <returns></returns>
        internal static ProductInformation GetProductInformation(XPathNavigator productNode)
        {
            // Expects a navigator positioned at the product node; a null navigator throws inside
            // the try and is wrapped as OptionManagerException.
            try
            {
                ProductInformation prodInfo = new ProductInformation();

                // Product Node Information
                prodInfo.Name = productNode.GetAttribute(ProductManifestConstants.ProductNodeName, string.Empty);
                prodInfo.Version = productNode.GetAttribute(ProductManifestConstants.ProductNodeVersion, string.Empty);
                prodInfo.ProductType = productNode.GetAttribute(ProductManifestConstants.ProductNodeType, string.Empty);
                prodInfo.Publisher = productNode.GetAttribute(ProductManifestConstants.ProductPublisher, string.Empty);
                prodInfo.CreationDate = productNode.GetAttribute(ProductManifestConstants.ProductManifestCreationDate, string.Empty);
                prodInfo.Copyright = productNode.GetAttribute(ProductManifestConstants.ProductNodeCopyright, string.Empty);
                prodInfo.CompanyUrl = productNode.GetAttribute(ProductManifestConstants.ProductNodeCompany, string.Empty);
                prodInfo.VersionName = productNode.GetAttribute(ProductManifestConstants.ProductNodeVersionName, string.Empty);
                // The manifest node is selected relative to productNode; if it is not found the
                // call throws and no information is returned.
                prodInfo.ProductManifestVersion = productNode.SelectSingleNode(ProductManifestConstants.ProductManifestNode).GetAttribute(ProductManifestConstants.ProductManifestNodeVersion, string.Empty);

                foreach (XPathNavigator productDescriptionNode in productNode.Select(ProductManifestConstants.ProductNodeDescription))
                {
                    prodInfo.ProductDescription = productDescriptionNode.InnerXml;
                }
                prodInfo.Id = productNode.GetAttribute(ProductManifestConstants.DependencyNodeId, string.Empty);

                // ProductDependencyInfo will contain information on individual dependency products
                // 1 or more products will be included in the dependency section
                foreach (XPathNavigator dependencyProduct in productNode.Select(ProductManifestConstants.DependencyProductNode))
                {
                    ProductDependencyInformation prodDependencyInfo = new ProductDependencyInformation();

                    prodDependencyInfo.Name = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeName, string.Empty);
                    prodDependencyInfo.ProductType = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeProductType, string.Empty);
                    prodDependencyInfo.Id = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeId, string.Empty);
                    prodDependencyInfo.MinVersion = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeMinVersion, string.Empty);
                    prodDependencyInfo.MaxVersion = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodeMaxVersion, string.Empty);
                    prodDependencyInfo.Publisher = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodePublisher, string.Empty);

                    // There may or may not be a platform type node.
                    // If it's present, obtain the necessary information.
                    // If not, specify all platforms are supported.
                    string platformType = dependencyProduct.GetAttribute(ProductManifestConstants.DependencyNodePlatformType, string.Empty);

                    if (!string.IsNullOrEmpty(platformType))
                    {
                        // Same split rule as the file overloads: commas matter only when "{All}"
                        // is present, and parts are not trimmed.
                        if (platformType.Contains("{All}"))
                        {
                            string[] platformTypes = platformType.Split(new char[] { ',' });
                            foreach (string pType in platformTypes)
                            {
                                // Each part, "{All}" included, adds one entry.
                                prodDependencyInfo.PlatformTypes.Add(Utility.GetPlatformType(pType));
                            }
                        }
                        else
                        {
                            prodDependencyInfo.PlatformTypes.Add(Utility.GetPlatformType(platformType));
                        }
                    }
                    else
                    {
                        prodDependencyInfo.PlatformTypes.Add(Platform.All);
                    }

                    prodInfo.ProductDependencyInfo.Add(prodDependencyInfo);
                }
                return prodInfo;
            }
            catch (Exception ex)
            {
                throw new OptionManagerException(ex.Message);
            }
        }

        /// <summary>
        /// Given a collection of file names (including the full path) 
        /// to product manifests, determine the product type of
        /// each manifest and return the collection of product types. 
        /// Assumption is that no product ids will be duplicated. 
        /// </summary>
        /// <param name="productManifestFiles"></param>
        /// <returns></returns>
        public static ICollection<string> GetAllProductTypes(ICollection<string> productManifestFiles)
        {
            // One entry per file, in input order, with duplicates and empty types kept.
            List<string> productTypes = new List<string>(); 

            // A null collection throws NullReferenceException here, outside any wrapping.
            foreach (string manifestFile in productManifestFiles)
            {
                // Each file is fully parsed, dependencies included, though only ProductType is
                // used; the first unreadable manifest throws OptionManagerException and the types
                // gathered so far are lost.
                ProductInformation prodInfo = GetProductInformation(manifestFile);
                productTypes.Add(prodInfo.ProductType); 
            }
            
            // An empty input collection gives an empty list.
            return productTypes; 
        }
    }
}
