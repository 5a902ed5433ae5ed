namespace OptionManager
{
    /// <summary>
    /// Platforms a product, a dependency product or a robot package can run on.
    /// </summary>
    public enum Platform
    {
        /// <summary>
        /// Media packages on Robot match every platform in GetPackages.
        /// </summary>
        Robot,
        BootCode,
        Web,
        OmniCore,
        IRC5,
        IRC5Compact,
        Windows,
        Linux,
        VxWorks,
        All,
        Unknown
    }
}
