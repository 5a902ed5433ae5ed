/*
 * Holds the XPaths and attribute names used to read the media section of a product manifest. The
 * product is at /DeploymentItems/Product and the packages under /DeploymentItems/Media/Package,
 * each with Option children.
 */
namespace OptionManager
{
    /// <summary>
    /// Names of the product manifest nodes and attributes that hold the media information.
    /// </summary>
    internal static class PackageManifestSchema
    {
        internal const string ProductInformationXPath = "/DeploymentItems/Product";
        internal const string MediaInfoXPath = "/DeploymentItems/Media/Package";
        internal const string ComponentIDAttribute = "ComponentId";
        internal const string OptionElement = "Option";
        /// <summary>
        /// Placeholder inside an Option ComponentId. The media test expects a-{Version}.rpk to
        /// become a-2.0.rpk for a product at version 2.0.
        /// </summary>
        internal const string VersionAttribute = "{Version}";
        internal const string DigestAttribute = "Digest";
        internal const string PlatformAttribute = "Platform";
        internal const string RobotOS = "robotos";
        internal const string RobotBootCode = "robotbootcode";
        internal const string Web = "web";
    }
}
