namespace OptionManager
{
    /// <summary>
    /// Messages of the media information.
    /// </summary>
    internal static class Messages
    {
        /// <summary>
        /// Callers append the detail text directly, so each prefix ends with ": ".
        /// </summary>
        internal const string GetMediaInformationFailed = "Could not read the media information: ";
        internal const string WrongPlatformString = "Platform is not valid: ";
    }
}
