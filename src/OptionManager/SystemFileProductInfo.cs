/*
 * Carries product data taken from a system file. SystemProductInfo pairs an installation path with
 * a ProductId, and both have public setters. SystemFileProductInfo holds one SystemProductInfo and
 * the selected features, both set only through its constructor because their setters are internal.
 * Its system path, system name, license serial number, product type and RoboticsOption start as
 * null and can be assigned freely afterwards.
 */
namespace OptionManager
{ 
    using System.Collections.Generic;

    /// <summary>
    /// Contains information from system file.
    /// </summary>
    public class SystemProductInfo
    {
        /// <summary>
        /// Has no constructor, so both values stay null until they are assigned.
        /// </summary>
        private string productInstallationPath;
        private ProductId productIdentity;

        public string ProductInstallationPath
        {
            get
            {
                return this.productInstallationPath;
            }
            set
            {
                this.productInstallationPath = value;
            }
        }

        public ProductId ProductIdentity
        {
            get
            {
                return this.productIdentity;
            }
            set
            {
                this.productIdentity = value;
            }
        }
    }

    /// <summary>
    /// Contains information from system file.
    /// </summary>
    public sealed class SystemFileProductInfo
    {
        /// <summary>
        /// These fields stay null unless a caller assigns them after construction.
        /// </summary>
        private string systemFilePath;
        private string systemName;
        private ICollection<Feature> selectedFeatures;
        private string licenseSerialNumber;
        /// <summary>
        /// Shared by reference with whoever built it, so changes through its public setters show up
        /// here.
        /// </summary>
        private SystemProductInfo productInfo;
        /// <summary>
        /// Kept as free text, with no check against any list of allowed values.
        /// </summary>
        private string productType;
        private RoboticsOption roboticsOption;

        public string SystemFilePath
        {
            get
            {
                return this.systemFilePath;
            }
            set
            {
                this.systemFilePath = value;
            }
        }

        public string SystemName
        {
            get
            {
                return this.systemName;
            }
            set
            {
                this.systemName = value;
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

        public string LicenseSerialNumber
        {
            get
            {
                return this.licenseSerialNumber;
            }
            set
            {
                this.licenseSerialNumber = value;
            }
        }

        public SystemProductInfo ProductInfo
        {
            get
            {
                return this.productInfo;
            }
            internal set
            {
                this.productInfo = value;
            }
        }

        public string ProductType
        {
            get
            {
                return this.productType;
            }
            set
            {
                this.productType = value;
            }
        }

        public RoboticsOption RoboticsOptionObject
        {
            get
            {
                return this.roboticsOption;
            }
            set
            {
                this.roboticsOption = value;
            }
        }

        /// <summary>
        /// Both arguments are stored as given, with no null check or copy.
        /// </summary>
        public SystemFileProductInfo(SystemProductInfo productInfo, ICollection<Feature> selectedFeatures)
        {
            this.SelectedFeatures = selectedFeatures;
            this.ProductInfo = productInfo;
        }
    }
}
