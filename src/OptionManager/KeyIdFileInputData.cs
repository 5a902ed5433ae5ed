/*
 * Holds the inputs for producing a key ID file: a file path, the options chosen per product, a
 * license serial number, a version string, a RoboticsOption and two collections of robot
 * information. Only the per-product selections are supplied through the constructor. All other
 * values start as null and are assigned afterwards through public setters. SelectedFeatures builds
 * a flat feature list from the per-product selections each time it is read.
 */
namespace OptionManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Contains information used to transfer data.
    /// </summary>
    public sealed class KeyIdFileInputData
    {
        private string keyIdFilePath;
        /// <summary>
        /// Its setter is internal, so code outside the assembly can supply it only through the
        /// constructor.
        /// </summary>
        private ICollection<ProductSelectedOptionsInfo> prodSelectedOptionsInfo;
        private string licenseSerialNumber;
        private string robotWareVersion; 
        private RoboticsOption roboticsOption;
        private ICollection<UniversalRobotInfo> universalRobotsInfo;
        private ICollection<HardwareInfo> robotsInfo;

        public string KeyIdFilePath
        {
            get
            {
                return this.keyIdFilePath;
            }
            set
            {
                this.keyIdFilePath = value;
            }
        }

        public ICollection<ProductSelectedOptionsInfo> ProdSelectedOptionsInfo
        {
            get
            {
                return this.prodSelectedOptionsInfo;
            }
            internal set
            {
                this.prodSelectedOptionsInfo = value;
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

        public string RobotWareVersion
        {
            get
            {
                return this.robotWareVersion;
            }
            set
            {
                this.robotWareVersion = value;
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
        /// Read-only view that is rebuilt on every access.
        /// </summary>
        public ICollection<Feature> SelectedFeatures
        {
            get
            {
                // A null product collection yields null rather than an empty list.
                if (this.prodSelectedOptionsInfo == null)
                {
                    return null;
                }

                // Callers get a new list, so adding to or removing from it leaves the stored
                // products unchanged; a feature listed under two products appears twice. Example:
                // products with 2 and 3 features give a list of 5, in product order.
                List<Feature> selectedFeatures = new List<Feature>();
                foreach (ProductSelectedOptionsInfo productSelectedOptions in this.prodSelectedOptionsInfo)
                {
                    // List.AddRange throws ArgumentNullException if any product's SelectedFeatures
                    // is null.
                    selectedFeatures.AddRange(productSelectedOptions.SelectedFeatures);
                }
                return selectedFeatures;
            }
        }

        public ICollection<UniversalRobotInfo> UniversalRobotsInfo
        {
            get
            {
                return this.universalRobotsInfo;
            }
            set
            {
                this.universalRobotsInfo = value;
            }
        }

        public ICollection<HardwareInfo> RobotsInfo
        {
            get
            {
                return this.robotsInfo;
            }
            set
            {
                this.robotsInfo = value;
            }
        }

        /// <summary>
        /// The argument is stored as given, without a null check or a copy.
        /// </summary>
        public KeyIdFileInputData(ICollection<ProductSelectedOptionsInfo> prodSelectedOptionsInfo)
        {
            this.ProdSelectedOptionsInfo = prodSelectedOptionsInfo;
        }
    }
}
