/*
 * Reads a product settings XML, from a file path or a MemoryStream, into two flat lists: one
 * ProductId per /DeploymentItems/Product element and one Feature per Features/Feature child of
 * those products. Features from every product go into a single list, so the product a feature
 * belonged to is not recorded. A missing or empty state attribute gives state 0; otherwise the
 * state is parsed as an integer. Any failure is rethrown as OptionManagerException with a fixed
 * prefix before the original message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.XPath;

#pragma warning disable 1591


namespace OptionManager
{
    /// <summary>
    /// Created only through the static factories; the parameterless constructor is private by
    /// default.
    /// </summary>
    public class ProductSettingsReader
    {
        public IEnumerable<ProductId> SettingsProducts { get { return this.products; } }

        public IEnumerable<Feature> SettingsFeatures { get { return this.features; } }

        List<ProductId> products = new List<ProductId>();
        List<Feature> features = new List<Feature>();

        ProductSettingsReader()
        {
        }

        /// <summary>
        /// Visits Product elements in document order and adds each ProductId before that product's
        /// features, so both lists follow document order.
        /// </summary>
        public static ProductSettingsReader ProductSettingsFileReader(string settingsFilePath)
        {
            try
            {
                ProductSettingsReader reader = new ProductSettingsReader();

                IXPathNavigable documentNavigator = Utility.ReadXmlFile(settingsFilePath);

                // Now we have got the document Navigator. Parse the document

                XPathNodeIterator productIterator = documentNavigator.CreateNavigator().Select("/DeploymentItems/Product");

                foreach (XPathNavigator productNavigator in productIterator)
                {
                    // innerName, version and id become Name, Version and Id;
                    // XPathNavigator.GetAttribute returns an empty string for a missing attribute,
                    // so Id is empty here rather than null.
                    ProductId product = new ProductId(productNavigator.GetAttribute("innerName", ""),
                                        productNavigator.GetAttribute("version", ""), productNavigator.GetAttribute("id", ""));
                    reader.products.Add(product);
                    // The relative path selects only Feature elements under this product's own
                    // Features child.
                    XPathNodeIterator featureIterator = productNavigator.Select("Features/Feature");

                    foreach (XPathNavigator featureNavigator in featureIterator)
                    {
                        string featureState = featureNavigator.GetAttribute("state", "");
                        // An absent attribute and state="" both land here and give state 0.
                        if (string.IsNullOrEmpty(featureState))
                        {
                            Feature feature = new Feature(featureNavigator.GetAttribute("id", ""), 0);
                            feature.FeatureDisplayName = featureNavigator.GetAttribute("displayName", "");
                            reader.features.Add(feature);
                        }

                        else
                        {
                            // The state is parsed with the current culture; a non-numeric value
                            // such as "on" throws, which the catch below turns into
                            // OptionManagerException, so one bad feature fails the whole read.
                            Feature feature = new Feature(featureNavigator.GetAttribute("id", ""), int.Parse(featureNavigator.GetAttribute("state", ""), CultureInfo.CurrentCulture));
                            feature.FeatureDisplayName = featureNavigator.GetAttribute("displayName", "");
                            reader.features.Add(feature);
                        }
                    }
                }

                return reader;
            }

            catch (Exception ex)
            {
                // Only the prefix plus ex.Message is kept; the original exception object is not
                // passed on.
                throw new OptionManagerException("Could not read product settings file: " + ex.Message);
            }
        }

        /// <summary>
        /// Same parsing as the path overload, with the XML read from the given MemoryStream instead
        /// of a file.
        /// </summary>
        public static ProductSettingsReader ProductSettingsFileReader(MemoryStream settings)
        {
            try
            {
                ProductSettingsReader reader = new ProductSettingsReader();

                IXPathNavigable documentNavigator = Utility.ReadXmlFile(settings);

                // Now we have got the document Navigator. Parse the document

                XPathNodeIterator productIterator = documentNavigator.CreateNavigator().Select("/DeploymentItems/Product");

                foreach (XPathNavigator productNavigator in productIterator)
                {
                    ProductId product = new ProductId(productNavigator.GetAttribute("innerName", ""),
                                        productNavigator.GetAttribute("version", ""), productNavigator.GetAttribute("id", ""));
                    reader.products.Add(product);
                    XPathNodeIterator featureIterator = productNavigator.Select("Features/Feature");

                    foreach (XPathNavigator featureNavigator in featureIterator)
                    {
                        string featureState = featureNavigator.GetAttribute("state", "");
                        // Empty-state handling is the same as in the path overload: state 0 and
                        // the display name copied as is.
                        if (string.IsNullOrEmpty(featureState))
                        {
                            Feature feature = new Feature(featureNavigator.GetAttribute("id", ""), 0);
                            feature.FeatureDisplayName = featureNavigator.GetAttribute("displayName", "");
                            reader.features.Add(feature);
                        }
                        else
                        {
                            Feature feature = new Feature(featureNavigator.GetAttribute("id", ""), int.Parse(featureNavigator.GetAttribute("state", ""), CultureInfo.CurrentCulture));
                            feature.FeatureDisplayName = featureNavigator.GetAttribute("displayName", "");
                            reader.features.Add(feature);
                        }
                    }
                }

                return reader;
            }

            catch (Exception ex)
            {
                // Uses the same message prefix as the path overload, so callers cannot tell from
                // the message which overload failed.
                throw new OptionManagerException("Could not read product settings file: " + ex.Message);
            }

        }
    }
}
