/*
 * Pairs a product id and description with the features chosen for that product. All setters are
 * internal, so code outside the assembly can set the values only through the constructor.
 * KeyIdFileInputData joins the SelectedFeatures of these objects into one list.
 */
namespace OptionManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Contains information about a product and features selected for the product.
    /// </summary>
    public sealed class ProductSelectedOptionsInfo
    {
        private ICollection<Feature> selectedFeatures;
        private ProductId pid;
        private string productDescription;

        public ICollection<Feature> SelectedFeatures
        {
            get
            {
                return this.selectedFeatures;
            }
            internal set
            {
                this.selectedFeatures = value;
            }
        }

        public ProductId Pid
        {
            get
            {
                return this.pid;
            }
            internal set
            {
                this.pid = value;
            }
        }

        public string ProductDescription
        {
            get
            {
                return this.productDescription;
            }
            internal set
            {
                this.productDescription = value;
            }
        }

        /// <summary>
        /// References are stored as given, with no copy and no null check.
        /// </summary>
        public ProductSelectedOptionsInfo(ICollection<Feature> selectedFeatures, ProductId pId, string productDescription)
        {
            this.SelectedFeatures = selectedFeatures;
            this.Pid = pId;
            this.ProductDescription = productDescription;
        }
    }
}
