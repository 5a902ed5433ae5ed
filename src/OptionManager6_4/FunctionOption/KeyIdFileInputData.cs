namespace OptionManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Contains information used to transfer data.
    /// </summary>
    public sealed class KeyIdFileInputData
    {
        private string keyIdFilePath;
        private ICollection<ProductSelectedOptionsInfo> prodSelectedOptionsInfo;
        private string licenseSerialNumber;
        private string robotWareVersion; 
        private RoboticsOption roboticsOption;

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

        public KeyIdFileInputData(ICollection<ProductSelectedOptionsInfo> prodSelectedOptionsInfo)
        {
            this.ProdSelectedOptionsInfo = prodSelectedOptionsInfo;
        }
    }
}
