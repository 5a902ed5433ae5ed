namespace OptionManager
{
using System;
using System.Globalization;

/// <summary>
/// Compares two dot-separated versions number by number.
/// </summary>
internal sealed class VersionComparison
{
    private bool hasHigherOrEqualVersion;

    /// <summary>
    /// Compares version with otherVersion. An empty version is an absent bound and counts as met.
    /// </summary>
    /// <param name="version">Version to compare.</param>
    /// <param name="otherVersion">Version to compare with.</param>
    public VersionComparison(string version, string otherVersion)
    {
        if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(otherVersion))
        {
            hasHigherOrEqualVersion = true;
            return;
        }

        string[] parts = version.Split('.');
        string[] otherParts = otherVersion.Split('.');

        // The shorter version is padded with zeros, and the first differing number decides. For
        // example, "1.2" equals "1.2.0" (true), and "1.10" against "1.9" compares 10 with 9
        // (true).
        for (int partCounter = 0; partCounter < Math.Max(parts.Length, otherParts.Length); partCounter++)
        {
            int part = partCounter < parts.Length ? ToNumber(parts[partCounter]) : 0;
            int otherPart = partCounter < otherParts.Length ? ToNumber(otherParts[partCounter]) : 0;

            if (part != otherPart)
            {
                hasHigherOrEqualVersion = part > otherPart;
                return;
            }
        }

        hasHigherOrEqualVersion = true;
    }

    /// <summary>
    /// True when the version is at least the other version.
    /// </summary>
    public bool HasHigherOrEqualVersion { get { return hasHigherOrEqualVersion; } }

    /// <summary>
    /// A part that does not parse, such as "a" or "", counts as 0, so "1.a" equals "1.0".
    /// </summary>
    private static int ToNumber(string part)
    {
        int number;
        int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        return number;
    }
}
}
