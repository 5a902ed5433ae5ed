/*
 * Tests the outputs built from a manifest with Arc selected on robots 1 and 2: robot package
 * lists, media package filtering by platform, and the system, settings and key id files. Each file
 * test writes to a temp path, reads the file back and checks exact lines or XML. It then feeds bad
 * input to check the exceptions, so any change to a file format shows up here as a mismatch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OptionManager;
using Xunit;

namespace OptionManager.Tests
{
    public class FileTests
    {
        /// <summary>
        /// Matches the RobotWare 6.4.1 manifest in TestData. Tests use it where a product must be
        /// found, and a 7.0 identity where it must not.
        /// </summary>
        private static readonly ProductId RobotWare = new ProductId("RobotWare", "6.4.1", "Dravevio.RobotWare");

        /// <summary>
        /// Arc has MaximumUsage 2 in the manifest, so selecting it on robots 1 and 2 fills it.
        /// Every file test starts from this option.
        /// </summary>
        private static RoboticsOption WithArcOnTwoRobots()
        {
            RoboticsOption option = TestData.WithManifest();
            option.SetFeature(new Feature("Dravevio.Arc", 1));
            option.SetFeature(new Feature("Dravevio.Arc", 2));
            return option;
        }

        [Fact]
        public void RobotPackagesAreThoseOfTheSelectedAndDefaultFeatures()
        {
            RoboticsOption option = WithArcOnTwoRobots();

            // The base package comes first although only Arc was set, because the packages of
            // default features are listed too.
            Assert.Equal(new[] { "base-6.4.1.rpk", "arc-6.4.1.rpk" }, option.GetRobotPackages(Platform.Robot));
            Assert.Equal(new[] { "base-6.4.1.rpk", "arc-6.4.1.rpk" }, option.GetRobotPackages(Platform.Robot, RobotWare));
            // A product identity at version 7.0 matches no added product, so the list is empty
            // rather than an exception being thrown.
            Assert.Empty(option.GetRobotPackages(Platform.Robot, new ProductId("RobotWare", "7.0")));
            Assert.Equal("arc-6.4.1.rpk", option.GetRobotPackage("Dravevio.Arc", Platform.Robot));
            // Windows is refused for the package list, and Web is refused for the single package
            // lookup, both with ArgumentException.
            Assert.Throws<ArgumentException>(() => option.GetRobotPackages(Platform.Windows));
            Assert.Throws<ArgumentException>(() => option.GetRobotPackage("Dravevio.Arc", Platform.Web));
        }

        [Fact]
        public void MediaInformationFiltersPackagesByPlatform()
        {
            string media = "<Media><Package ComponentId=\"Dravevio.A\"><Option ComponentId=\"a-{Version}.rpk\" Platform=\"Web\" /></Package>" +
                           "<Package ComponentId=\"Dravevio.B\"><Option ComponentId=\"b.rpk\" Platform=\"RobotBootCode\" /></Package></Media>";
            MediaInformation information = MediaInformation.GetMediaInformation(TestData.Stream(TestData.Manifest("Dravevio.X", "X", "2.0", media)));

            Assert.Equal(new[] { "a-2.0.rpk" }, information.GetPackages(Platform.Web));
            // Platform.Robot takes both options, the Web one and the RobotBootCode one, in
            // manifest order.
            Assert.Equal(new[] { "a-2.0.rpk", "b.rpk" }, information.GetPackages(Platform.Robot));
            Assert.Equal(new[] { "vision-6.4.1.rpk" }, MediaInformation.GetMediaInformation(TestData.ManifestPath).MediaContextInfo
                .Where(context => context.PlatformTypes.Contains(Platform.Web)).Select(context => context.RobotPackageName));

            // An unknown Platform value fails the whole read, and the message names that value.
            OptionManagerException wrong = Assert.Throws<OptionManagerException>(() => MediaInformation.GetMediaInformation(
                TestData.Stream(TestData.Manifest("Dravevio.X", "X", "2.0", media.Replace("\"Web\"", "\"Tape\"")))));
            Assert.Contains("Tape", wrong.Message);
        }

        [Fact]
        public void SystemFileListsSystemProductsProtocolsAndRobotOptionsLineByLine()
        {
            RoboticsOption option = WithArcOnTwoRobots();
            SystemFileProductInfo robotWare = new SystemFileProductInfo(new SystemProductInfo { ProductInstallationPath = "rw", ProductIdentity = RobotWare },
                                                                        option.SelectedFeatures.ToList());
            robotWare.SystemFilePath = TestData.TempPath();
            robotWare.SystemName = "Cell1";
            robotWare.LicenseSerialNumber = "SN-42";
            robotWare.ProductType = "RobotWare";
            robotWare.RoboticsOptionObject = option;

            FileGenerator.GenerateSystemFile(new[] { robotWare });

            string[] lines = File.ReadAllLines(robotWare.SystemFilePath);
            // The file opens with a [VERSION] header, the system name, the serial number and a
            // blank line in that order, followed by the product element.
            Assert.Equal(new[] { "[VERSION]", "system:Cell1", "serialnumber:SN-42", "" }, lines.Take(4));
            Assert.Equal("<product installationpath=\"rw\" name=\"RobotWare\" installationversion=\"6.4.1\"/>", lines[4]);
            // Robot options appear once per robot, tab-separated, named by the feature's display
            // name and ended by a semicolon.
            Assert.Contains("robot1:\tArc Welding;", lines);
            Assert.Contains("robot2:\tArc Welding;", lines);

            // The product type Application is refused with ArgumentException on input that
            // otherwise passed.
            robotWare.ProductType = "Application";
            Assert.Throws<ArgumentException>(() => FileGenerator.GenerateSystemFile(new[] { robotWare }));
        }

        [Fact]
        public void SettingsFileHoldsTheSelectedFeaturesOfEachProduct()
        {
            RoboticsOption option = WithArcOnTwoRobots();
            string path = TestData.TempPath();

            FileGenerator.GenerateSettingsFile(new SettingsFileInputData(path, option.SelectedFeatures.ToList(), new[] { RobotWare }, option));

            XElement product = XDocument.Load(path).Root.Element("Configurations").Element("Product");
            Assert.Equal("Dravevio.RobotWare", (string)product.Attribute("id"));
            // Each robot's selection of Arc is its own Feature element, told apart by robotNumber
            // and carrying the display name.
            IEnumerable<XElement> features = product.Element("SelectedFeatures").Elements("Feature").Where(feature => (string)feature.Attribute("id") == "Dravevio.Arc");
            Assert.Equal(new[] { "1", "2" }, features.Select(feature => (string)feature.Attribute("robotNumber")));
            Assert.Equal("Arc Welding", (string)features.First().Attribute("name"));

            // An empty feature list is an argument error, while a product version absent from the
            // option (7.0) raises OptionManagerException.
            Assert.Throws<ArgumentException>(() => FileGenerator.GenerateSettingsFile(new SettingsFileInputData(path, new List<Feature>(), new[] { RobotWare }, option)));
            Assert.Throws<OptionManagerException>(() => FileGenerator.GenerateSettingsFile(
                new SettingsFileInputData(path, option.SelectedFeatures.ToList(), new[] { new ProductId("RobotWare", "7.0", "Dravevio.RobotWare") }, option)));
            // Opening the file with FileShare.None after the failing calls checks that they left
            // no handle open on it.
            using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        [Fact]
        public void KeyIdFileWritesTheKeysOfTheSelectedFeatures()
        {
            RoboticsOption option = WithArcOnTwoRobots();
            List<Feature> selected = option.SelectedFeatures.ToList();
            KeyIdFileInputData input = new KeyIdFileInputData(new[] { new ProductSelectedOptionsInfo(selected, RobotWare, null) });
            input.KeyIdFilePath = TestData.TempPath();
            input.RoboticsOptionObject = option;
            input.UniversalRobotsInfo = new List<UniversalRobotInfo>();
            input.RobotsInfo = new List<HardwareInfo> { new HardwareInfo { RobotNumber = 1 } };

            FileGenerator.GenerateKeyIdFile(input);

            string[] lines = File.ReadAllLines(input.KeyIdFilePath);
            // The file starts with an empty line, then a bracketed section per feature name with
            // tab-indented KEY :value ; lines. The ##ROBOT_ID## token in Arc's key id becomes the
            // robot number.
            Assert.Equal(new[] { "", "[Base]", "\tBASE\t:1111-2222 ;", "[Arc Welding]", "\tARC_1\t:3333-4444 ;" }, lines.Take(5));
            Assert.Contains("\tARC_2\t:3333-4444 ;", lines);

            // Adding a feature absent from the manifest to the shared selected list makes
            // generation fail. The check that follows shows the earlier file was left as it was.
            selected.Add(new Feature("Dravevio.None", 0));
            Assert.Throws<OptionManagerException>(() => FileGenerator.GenerateKeyIdFile(input));
            Assert.Equal(lines, File.ReadAllLines(input.KeyIdFilePath));

            // A null product list and an empty RobotsInfo are both argument errors.
            Assert.Throws<ArgumentException>(() => FileGenerator.GenerateKeyIdFile(new KeyIdFileInputData(null)));
            input.RobotsInfo.Clear();
            Assert.Throws<ArgumentException>(() => FileGenerator.GenerateKeyIdFile(input));
        }

        [Fact]
        public void KeyIdFileWritesTheSubOptionsOfEachRobot()
        {
            RoboticsOption option = WithArcOnTwoRobots();
            KeyIdFileInputData input = new KeyIdFileInputData(new[] { new ProductSelectedOptionsInfo(new List<Feature> { new Feature("Dravevio.Arc", 1) }, RobotWare, null) });
            input.KeyIdFilePath = TestData.TempPath();
            input.RoboticsOptionObject = option;
            input.UniversalRobotsInfo = new List<UniversalRobotInfo> { new UniversalRobotInfo { SelectedFeatures = new List<Feature> { new Feature("Dravevio.Base", 0) } } };
            // Robot 2 lists Arc as a sub option, and its key line comes out as ARC_2 with # in
            // place of : and no trailing semicolon.
            input.RobotsInfo = new List<HardwareInfo> { new HardwareInfo { RobotNumber = 2, SubOptions = new List<string> { "Dravevio.Arc" } } };

            FileGenerator.GenerateKeyIdFile(input);

            Assert.Equal(new[] { "", "", "[Base]", "\tBASE\t:1111-2222 ;", "[Arc Welding]", "", "\tARC_2\t#3333-4444" }, File.ReadAllLines(input.KeyIdFilePath));
        }
    }
}
