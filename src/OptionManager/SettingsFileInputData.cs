/*
 * Carries the inputs for a settings file: a file path, a flat collection of selected features, the
 * identities of the products involved and a RoboticsOption. Every value is set through the
 * constructor. Setters are internal, so code outside the assembly cannot change the values
 * afterwards. Unlike KeyIdFileInputData, the features are held directly rather than derived from
 * per-product selections.
 */
namespace OptionManager
{
    using System.Collections.Generic;
    /// <summary>
    /// Contains information used to transfer data.
    /// </summary>
    public sealed class SettingsFileInputData
    {
        private string settingsFilePath;
        private ICollection<Feature> selectedFeatures;
        private RoboticsOption roboticsOption;
        /// <summary>
        /// Holds product identities only. Nothing here records which feature belongs to which
        /// product.
        /// </summary>
        private ICollection<ProductId> productsInfo;

        public string SettingsFilePath
        {
            get
            {
                return this.settingsFilePath;
            }
            internal set
            {
                this.settingsFilePath = value;
            }
        }
        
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

        public RoboticsOption RoboticsOptionObject
        {
            get
            {
                return this.roboticsOption;
            }
            internal set
            {
                this.roboticsOption = value;
            }
        }

        public ICollection<ProductId> ProductsInfo
        {
            get
            {
                return this.productsInfo;
            }
            internal set
            {
                this.productsInfo = value;
            }
        }

        /// <summary>
        /// The option comes last among the arguments but is assigned after the products. Every
        /// argument is stored without validation or copying.
        /// </summary>
        public SettingsFileInputData(string filePath, ICollection<Feature> selectedFeatures, ICollection<ProductId> productsInfo, RoboticsOption option)
        {
            this.SettingsFilePath = filePath;
            this.SelectedFeatures = selectedFeatures;
            this.ProductsInfo = productsInfo;
            this.RoboticsOptionObject = option;
        }
    }
}
