// Stand-in for the controller licence manager, which cannot be had here.
// It verifies no licence: every licence is refused, no feature is licensed,
// and nothing opens it.
using System.Collections.Generic;
using System.IO;

namespace LicenseManager
{
    /// <summary>
    /// Licence manager stand-in that verifies no licence.
    /// </summary>
    public class License
    {
        private readonly List<LicenseInformation> licensesInformation = new List<LicenseInformation>();

        /// <summary>
        /// Gets the added licences: always empty.
        /// </summary>
        public IEnumerable<LicenseInformation> LicensesInformation
        {
            get { return licensesInformation; }
        }

        /// <summary>
        /// Gets the serial number of the added licence: always null.
        /// </summary>
        public string SerialNumber
        {
            get { return null; }
        }

        /// <summary>
        /// Refuses the licence file: it cannot be verified.
        /// </summary>
        public void AddLicense(string licenseFilePath)
        {
            throw new InvalidDataException("The license could not be verified: " + Path.GetFileName(licenseFilePath));
        }

        /// <summary>
        /// Refuses the licence stream: it cannot be verified.
        /// </summary>
        public void AddLicense(MemoryStream license)
        {
            throw new InvalidDataException("The license could not be verified");
        }

        /// <summary>
        /// No feature is licensed.
        /// </summary>
        public bool HasLicense(string featureId)
        {
            return false;
        }

        /// <summary>
        /// No feature has licensed instances.
        /// </summary>
        public int GetLicenseLimit(string featureId)
        {
            return 0;
        }
    }
}
