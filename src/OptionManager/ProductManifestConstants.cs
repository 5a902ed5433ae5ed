/*
 * Holds the XPaths and attribute names used to read the product part of a manifest. These cover
 * the root DeploymentItems node and its Version, the Product node's attributes, and the
 * Dependencies/Product children with their id, type, publisher, version bounds and platform.
 */
namespace OptionManager
{
    /// <summary>
    /// Names of the product manifest nodes and attributes that hold the product information.
    /// </summary>
    internal static class ProductManifestConstants
    {
        internal const string ProductManifestNode = "/DeploymentItems";
        internal const string ProductManifestNodeVersion = "Version";
        internal const string MainNode = "/DeploymentItems/Product";
        internal const string ProductNodeName = "Name";
        internal const string ProductNodeVersion = "Version";
        internal const string ProductNodeType = "Type";
        internal const string ProductPublisher = "Publisher";
        internal const string ProductManifestCreationDate = "CreationDate";
        internal const string ProductNodeCopyright = "Copyright";
        internal const string ProductNodeCompany = "CompanyUrl";
        internal const string ProductNodeVersionName = "VersionName";
        internal const string ProductNodeDescription = "Description";
        internal const string DependencyNodeId = "Id";
        /// <summary>
        /// This path has no leading slash, unlike the absolute paths above, so it resolves against
        /// whatever node it is selected from.
        /// </summary>
        internal const string DependencyProductNode = "Dependencies/Product";
        internal const string DependencyNodeName = "Name";
        internal const string DependencyNodeProductType = "Type";
        internal const string DependencyNodePublisher = "Publisher";
        internal const string DependencyNodeMinVersion = "MinVersion";
        internal const string DependencyNodeMaxVersion = "MaxVersion";
        internal const string DependencyNodePlatformType = "Platform";
    }
}
