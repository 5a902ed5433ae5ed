// Stand-in for the licence information of the controller licence manager:
// the stand-in verifies no licence, so none is ever listed.
namespace LicenseManager
{
    /// <summary>
    /// Information about an added licence.
    /// </summary>
    public class LicenseInformation
    {
    }
}
