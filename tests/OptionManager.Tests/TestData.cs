/*
 * Builds what the selection tests feed to RoboticsOption: a one-product manifest string with an
 * optional body, a UTF-8 stream of any XML, unique temp file paths, and an option already loaded
 * from the manifest file in the output Data folder.
 */
using System;
using System.IO;
using System.Text;

namespace OptionManager.Tests
{
    internal static class TestData
    {
        /// <summary>
        /// Resolved against the test binaries' directory, so the Data folder has to be copied into
        /// the build output.
        /// </summary>
        internal static readonly string ManifestPath = Path.Combine(AppContext.BaseDirectory, "Data", "RobotWare.xml");

        /// <summary>
        /// A manifest of one product with the given features, rules and media.
        /// </summary>
        internal static string Manifest(string productId, string name, string version, string body = "")
        {
            // The body is spliced in as raw XML after the Product element, so
            // Manifest("Dravevio.X", "X", "1.0", "<Features/>") yields the Product element
            // followed by <Features/> inside DeploymentItems.
            return "<DeploymentItems Version=\"1.0\"><Product Id=\"" + productId + "\" Name=\"" + name + "\" Version=\"" + version +
                   "\" Type=\"Integration\" />" + body + "</DeploymentItems>";
        }

        internal static MemoryStream Stream(string xml)
        {
            // A MemoryStream made from a byte array starts at position 0, so readers see the whole
            // document.
            return new MemoryStream(Encoding.UTF8.GetBytes(xml));
        }

        internal static string TempPath()
        {
            // The GUID in "N" format is 32 hex digits with no hyphens, which gives every call its
            // own file name.
            return Path.Combine(Path.GetTempPath(), "OptionManager.Tests." + Guid.NewGuid().ToString("N") + ".xml");
        }

        internal static string WriteTemp(string content)
        {
            string path = TempPath();
            File.WriteAllText(path, content);
            return path;
        }

        internal static RoboticsOption WithManifest()
        {
            RoboticsOption option = new RoboticsOption();
            // Uses the path overload of AddProduct, while inline manifests go through the stream
            // overload.
            option.AddProduct(ManifestPath);
            return option;
        }
    }
}
