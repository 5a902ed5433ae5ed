/*
 * Reads Feature elements from a product manifest and turns each one into a FeatureInformation; the
 * manifest comes from a file path or a memory stream through Utility.ReadXmlFile, or as a ready
 * node iterator. Every entry point sends each node through one private parser. The parser copies
 * the Id and Name, turns optional flag attributes into booleans and parses optional usage limits.
 * It then applies classification-specific defaults to those limits and collects the child
 * FeatureData id/key pairs. Results come back as lists in document order, and GetFeatures is a
 * lighter path that returns only the Id attribute of each node.
 */
using System.Xml;
using System.Collections.Generic;
using System;
using System.Xml.XPath;
using System.Globalization;
using System.IO;

using System.Resources;



namespace OptionManager
{
    /// <summary>
    /// Represents a information about the feature, as identified in the
    /// product manifest xml.
    /// </summary>
    public class FeatureInformation
    {
        private string id;
        private string name;
        private bool isRequiresLicense;
        private bool isInternal;
        private bool isSelectionLocked;
        private bool isDefaultselected;
        /// <summary>
        /// Null means the manifest gave no limit; the classification step during parsing may fill
        /// in a default.
        /// </summary>
        private int? minimumUsage;
        private int? maximumUsage;
        private FeatureType classification;
        /// <summary>
        /// Starts as an empty list so FeatureIdKeyData is never null; the parser replaces it with
        /// the list built from the node's FeatureData children.
        /// </summary>
        private ICollection<FeatureData> featureIdKeyData = new List<FeatureData>();

        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public bool IsRequiresLicense
        {
            get
            {
                return isRequiresLicense;
            }
            set
            {
                isRequiresLicense = value;
            }
        }

        public bool IsInternal
        {
            get
            {
                return isInternal;
            }
            set
            {
                isInternal = value;
            }
        }

        public bool IsSelectionLocked
        {
            get
            {
                return isSelectionLocked;
            }
            set
            {
                isSelectionLocked = value;
            }
        }

        public bool isDefaultSelected
        {
            get
            {
                return isDefaultselected;
            }
            set
            {
                isDefaultselected = value;
            }
        }

        public int? MinimumUsage
        {
            get
            {
                return minimumUsage;
            }
            set
            {
                minimumUsage = value;
            }
        }

        public int? MaximumUsage
        {
            get
            {
                return maximumUsage;
            }
            set
            {
                maximumUsage = value;
            }
        }

        public FeatureType Classification
        {
            get
            {
                return classification;
            }
            set
            {
                classification = value;
            }
        }

        public IEnumerable<FeatureData> FeatureIdKeyData
        {
            get { return featureIdKeyData; }
        }

        /// <summary>
        /// Private so that instances come only from the parsing methods below; the usage limits
        /// start as null, meaning no limit was given.
        /// </summary>
        private FeatureInformation()
        {
            
            MinimumUsage = null; 
            MaximumUsage = null; 
        }

        /// <summary>
        /// Find the feature information from ProductManifest file <see cref="Utility.ReadXmlFile(string)"/>.
        /// </summary>
        /// <param name="productManifestFilePath">Full path of the product manifest file.</param>
        /// <returns>List of features specified in the product 
        ///  manifest file.</returns>
        public static IEnumerable<FeatureInformation> GetFeatureInformation(string productManifestFilePath)
        {
            IXPathNavigable productManifestDocument =
                Utility.ReadXmlFile(productManifestFilePath);

            var features = new List<FeatureInformation>();

            // The "//Feature" path matches every Feature element at any depth of the document, in
            // document order; a manifest with none yields an empty list.
            foreach (XPathNavigator feature in productManifestDocument.CreateNavigator().Select("//Feature"))
            {
                FeatureInformation featureInformation = GetFeatureInformation(feature);
                features.Add(featureInformation);
            }

            return features;
        }

        /// <summary>
        /// Find the feature information from ProductManifest file <see cref="Utility.ReadXmlFile(MemoryStream)"/>.
        /// </summary>
        /// <param name="productManifest">Stream holding the product manifest.</param>
        /// <returns>List of features specified in the product 
        ///  manifest file.</returns>
        public static IEnumerable<FeatureInformation> GetFeatureInformation(MemoryStream productManifest)
        {
            IXPathNavigable productManifestDocument =
                Utility.ReadXmlFile(productManifest);

            var features = new List<FeatureInformation>();

            // Same selection as the file-path overload; only the source of the document differs.
            foreach (XPathNavigator feature in productManifestDocument.CreateNavigator().Select("//Feature"))
            {
                FeatureInformation featureInformation = GetFeatureInformation(feature);
                features.Add(featureInformation);
            }

            return features;
        }

        /// <summary>
        /// Get the FeatureInformation from the XPathNodelist passed.
        /// </summary>
        /// <param name="featureXmlNodeList">The XPathNodelist for Features from product manifest.
        /// </param>
        /// <returns> returns the feature information as IEnumerable.</returns>
        internal static IEnumerable<FeatureInformation> GetFeatureInformation(XPathNodeIterator featureXmlNodeList)
        {
            var features = new List<FeatureInformation>();
             
            // Each node in the iterator is treated as a Feature element; the caller decides which
            // nodes are selected.
            foreach (XPathNavigator feature in featureXmlNodeList)
            {
                FeatureInformation featureInformation = GetFeatureInformation(feature);
                features.Add(featureInformation);
            }

            return features;
        }

        #region private methods
        
        private static FeatureInformation GetFeatureInformation(XPathNavigator feature)
        {
            // XPathNavigator.GetAttribute returns an empty string for a missing attribute, so an
            // absent Id or Name becomes empty, not null.
            FeatureInformation featureInformation =

                new FeatureInformation 
                {
                    Id = feature.GetAttribute("Id",""),
                    Name = feature.GetAttribute("Name",""),
                };

            string isRequiresLicense =
                feature.GetAttribute("LicenseManagementType", "");
            // Each flag is set only when its attribute is present and non-empty; otherwise it
            // keeps its default of false. The value is lowercased first, so "License" or "LICENSE"
            // gives true and any other text, such as "None", gives false.
            if (!string.IsNullOrEmpty(isRequiresLicense))
            {
                featureInformation.IsRequiresLicense =
                    feature.GetAttribute("LicenseManagementType", "")
                           .ToLower(new CultureInfo("en-us", false))
                            == "license" ? true : false;
            }
            
            string isInternal =
                feature.GetAttribute("Visibility", "");
            // Same pattern: "Internal" in any case sets IsInternal, and any other non-empty
            // visibility value clears it.
            if (!string.IsNullOrEmpty(isInternal))
            {
                featureInformation.IsInternal =
                    feature.GetAttribute("Visibility", "")
                           .ToLower(new CultureInfo("en-us", false))
                            == "internal" ? true : false;
            }
            
            string isSelectionLocked =
                feature.GetAttribute("IsLocked", "");
            // Only the word "true", in any case, locks the selection; values such as "1" or "yes"
            // count as false.
            if (!string.IsNullOrEmpty(isSelectionLocked))
            {
                featureInformation.IsSelectionLocked =
                    feature.GetAttribute("IsLocked", "")
                           .ToLower(new CultureInfo("en-us", false))
                            == "true" ? true : false;

            }

            string isDefaultSelected =
                feature.GetAttribute("IsSelected", "");
            // Same rule as IsLocked: only "true" in any case marks the feature as selected by
            // default.
            if (!string.IsNullOrEmpty(isDefaultSelected))
            {
                featureInformation.isDefaultSelected =
                    feature.GetAttribute("IsSelected", "")
                           .ToLower(new CultureInfo("en-us", false))
                            == "true" ? true : false;
            }

            string minimumUsage =
                feature.GetAttribute("MinimumUsage", "");
            // Convert.ToInt16 parses the text as a 16-bit integer, so "3" gives 3. Non-numeric
            // text throws FormatException and a value outside -32768..32767 throws
            // OverflowException, which aborts the whole parse.
            if (!string.IsNullOrEmpty(minimumUsage))
            {
                featureInformation.MinimumUsage = 
                    Convert.ToInt16(
                    feature.GetAttribute("MinimumUsage", "")
                           .ToLower(new CultureInfo("en-us", false)) ); 
            }

            string maximumUsage =
                feature.GetAttribute("MaximumUsage", "");
            // Parsed with the same rules and the same failures as MinimumUsage.
            if (!string.IsNullOrEmpty(maximumUsage))
            {
                featureInformation.MaximumUsage =
                    Convert.ToInt16(
                    feature.GetAttribute("MaximumUsage", "")
                           .ToLower(new CultureInfo("en-us", false)));
            }


            // Classification is matched by case-sensitive substring, and the runtime check runs
            // first, so a value containing both words is treated as Runtime. A value matching
            // neither leaves Classification at its default and the usage limits exactly as parsed.
            if (feature.GetAttribute("Classification", "").
                Contains("RuntimePublic"))
            {
                // Resource consumer.
                featureInformation.Classification = FeatureType.Runtime;
                // Runtime features get a minimum of 1 when none is given. If an explicit maximum
                // is below the minimum, the minimum falls back to 1: MinimumUsage 4 with
                // MaximumUsage 2 ends as 1 and 2.
                featureInformation.MinimumUsage = (featureInformation.MinimumUsage == null ? 1 : featureInformation.MinimumUsage);
                if (featureInformation.MaximumUsage != null && featureInformation.MinimumUsage > featureInformation.MaximumUsage)
                {
                    featureInformation.MinimumUsage =1;
                }
                
            }
            else if (feature.GetAttribute("Classification", "").
                Contains("DevelopmentPublic"))
            {
                // Resource producer.
                featureInformation.Classification = FeatureType.Development;
                // Development features get a maximum of 5 when none is given. If an explicit
                // minimum exceeds the maximum, the maximum is reset to 5: MinimumUsage 3 with
                // MaximumUsage 2 ends as 3 and 5.
                featureInformation.MaximumUsage = (featureInformation.MaximumUsage == null ? 5 : featureInformation.MaximumUsage);
                if (featureInformation.MinimumUsage != null && featureInformation.MinimumUsage > featureInformation.MaximumUsage)
                {
                    featureInformation.MaximumUsage = 5;
                }
            }

            // The relative path "FeatureData" picks only the direct FeatureData children of this
            // Feature element; the new list replaces the empty one set at construction.
            featureInformation.featureIdKeyData = GetFeatureData(feature.Select("FeatureData"));

            return featureInformation;
        }

        /// <summary>
        /// Builds one FeatureData per node in iterator order, and a missing Id or Key attribute
        /// becomes an empty string; an empty iterator gives an empty list.
        /// </summary>
        private static ICollection<FeatureData> GetFeatureData(XPathNodeIterator featureXmlNodeList)
        {
            ICollection<FeatureData> featureIdKeyData = new List<FeatureData>();

            FeatureData featureData;
            foreach (XPathNavigator featureDataNavigator in featureXmlNodeList)
            {
                featureData = new FeatureData
                                            {
                                                Id = featureDataNavigator.GetAttribute("Id", ""),
                                                Key = featureDataNavigator.GetAttribute("Key", "")
                                            };

                featureIdKeyData.Add(featureData);
            }

            return featureIdKeyData;
        }


        /// <summary>
        /// Get the feature ids from the XPathNodelist passed.
        /// </summary>
        /// <param name="featureXmlNodeList">The XPathNodelist for Features from product manifest.</param>
        /// <returns> returns the feature id.</returns>
        internal static IEnumerable<string> GetFeatures(XPathNodeIterator featureXmlNodeList)
        {
            // A null iterator is rejected up front with ArgumentException before any enumeration
            // starts.
            if (featureXmlNodeList == null)
            {
                throw new ArgumentException("Feature XPathNodeIterator parameter is either null or incomplete");
            }

            List<string> lstFId = new List<string>();
             
            // Ids are collected in iterator order without removing duplicates; a node without an
            // Id contributes an empty string.
            foreach (XPathNavigator feature in featureXmlNodeList)
            {
                lstFId.Add(feature.GetAttribute("Id", ""));
            }

            return lstFId;
          
        }
       
      

        #endregion private methods

    }
}
