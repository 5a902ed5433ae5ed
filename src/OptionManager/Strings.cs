/*
 * Holds the XPaths and attribute names used to read the Rules section of a manifest: Dependency
 * and Conflict nodes with their And and Or children. It also holds the wildcard and the error
 * texts raised while reading them.
 */
namespace OptionManager
{
    /// <summary>
    /// Names and messages used to read the rules of the product manifest.
    /// </summary>
    internal static class Strings
    {
        internal const string FeatureXpath = "/DeploymentItems/Features/Feature";
        internal const string FeatureLogicXPath = "/DeploymentItems/Rules/Dependency";
        internal const string ConflictXPath = "/DeploymentItems/Rules/Conflict";
        internal const string AttribFeature = "Feature";
        internal const string AttribConflictFeature = "Feature";
        internal const string AndXPath = "And";
        internal const string ORXPath = "Or";
        /// <summary>
        /// The wildcard is allowed only as the last character of a feature id, as
        /// FeatureFormatError states.
        /// </summary>
        internal const string star = "*";
        internal const string ConflictGroupId = "EDA_Q";
        internal const string ConflictGroupIdLower = "eda_q";
        internal const string FeatureFormatError = "Invalid feature id format, '*' is allowed only at the end: ";
        internal const string InvalidFeatureID = "Invalid feature id";
    }
}
