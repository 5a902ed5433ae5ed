namespace OptionManager
{
    /// <summary>
    /// Classification of a feature, as identified in the product manifest xml.
    /// </summary>
    public enum FeatureType
    {
        NonRobotFeature,
        RobotFeature,
        ControlledByCPC_FeatureOnly,
        CommProtocol,
        /// <summary>
        /// Aliases: Runtime equals NonRobotFeature (0) and Development equals RobotFeature (1).
        /// </summary>
        Runtime = NonRobotFeature,
        Development = RobotFeature
    }
}
