using System.Collections.Generic;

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
    public sealed class ProductDependencyInformation
    {
        /// <summary>
        /// The id of the product.
        /// </summary>
        public string Id { get; internal set; }

        /// <summary>
        /// The name of the product.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Max version that's required for this dependency.
        /// </summary>
        public string MaxVersion { get; internal set; }

        /// <summary>
        /// Min version that's required for this dependency.
        /// </summary>
        public string MinVersion { get; internal set; }

        /// <summary>
        /// The publisher of the product.
        /// </summary>
        public string Publisher { get; internal set; }

        /// <summary>
        /// integration or application
        /// </summary>
        public string ProductType { get; internal set; }

        /// <summary>
        /// Platforms the product can run on.
        /// </summary>
        public ICollection<Platform> PlatformTypes { get; internal set; }

        /// <summary>
        /// The constructor for <see cref="ProductDependencyInformation"/>.
        /// </summary>
        public ProductDependencyInformation()
        {
            // Starts as an empty list rather than null, so callers can enumerate or add to it
            // without a null check even when no platforms are set. The setter is internal, so code
            // in this assembly can still replace the collection, including with null.
            PlatformTypes = new List<Platform>();
        }
    }
}
