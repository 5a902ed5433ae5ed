/*
 * Holds a product's name, version and id as plain settable strings. The settings reader builds one
 * per product element with all three values, while the two-argument constructor leaves the id
 * null.
 */
namespace OptionManager
{
    public class ProductId
    {
        string productId;
        string productName;
        string productVersion;

        public string Id
        {
            get { return this.productId; }
            set { this.productId = value; }
        }

        public string Name
        {
            get { return this.productName; }
            set { this.productName = value; }
        }

        public string Version
        {
            get { return this.productVersion; }
            set { this.productVersion = value; }
        }

        /// <summary>
        /// Id starts as null here, so code reading Id must handle null as well as a real value.
        /// </summary>
        public ProductId(string productName, string productVersion)
        {
            this.Name = productName;
            this.Version = productVersion;
            this.Id = null;
        }

        public ProductId(string productName, string productVersion, string productId)
        {
            this.Name = productName;
            this.Version = productVersion;
            this.Id = productId;
        }
    }
}
