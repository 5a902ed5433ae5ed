namespace OptionManager
{
    /// <summary>
    /// Values common to the product manifests of this manufacturer.
    /// </summary>
    internal static class Common
    {
        /// <summary>
        /// Being const, this value is compiled into each place that uses it.
        /// </summary>
        internal const string DRAVEVIO_MANUFACTURER_NAME = "Dravevio";
    }
}
