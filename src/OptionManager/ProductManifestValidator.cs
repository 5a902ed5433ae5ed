/*
 * Checks a product manifest before it is used. The public method first confirms that the file
 * exists, then reads it through ProductManifestReader and passes the result to the private
 * overload. That overload requires the first dot-separated segment of the product id and of every
 * feature id to equal Common.DRAVEVIO_MANUFACTURER_NAME, and no feature to be flagged as requiring
 * a license. The first failing check throws; success returns nothing.
 */
namespace OptionManager
{
    using System;
    using System.IO;
  

    public class ProductManifestValidator
    {
        /// <summary>
        /// Validates the product manifest file.
        /// </summary>
        public static void ValidateProductManifest(string productManifestPath)
        {
            if (File.Exists(productManifestPath) == false)
            {
                // Only the file name is reported, not the full path.
                throw new ArgumentException("OptionManager5.0.7 file does not exist: " + Path.GetFileName(productManifestPath));
            }
            ValidateProductManifest(ProductManifestReader.ProductManifestFileReader(productManifestPath));
        }

        private static void ValidateProductManifest(ProductManifestReader product)
        {
            string productId = product.ProductInfo.Id;
            // The text before the first dot is compared exactly and case-sensitively; for "A.B.C"
            // this is "A". An id with no dot is compared whole.
            if (productId.Split('.')[0] != Common.DRAVEVIO_MANUFACTURER_NAME)
            {
                throw new InvalidProductManifestException("Manufacturer of product id in product manifest is incorrect.");
            }

            foreach(FeatureInformation feature in product.FeaturesInfo)
            {
                string featureId = feature.Id;
                if (featureId.Split('.')[0] != Common.DRAVEVIO_MANUFACTURER_NAME)
                {
                    throw new InvalidProductManifestException("Manufacturer of feature id in product manifest is incorrect.");
                }
                // Each feature's manufacturer is checked before its license flag, and the loop
                // stops at the first failing feature.
                if (feature.IsRequiresLicense == true)
                {
                    throw new InvalidProductManifestException("Requires license is set to yes in product manifest for some feature.");
                }
            }
        }
    }
}
