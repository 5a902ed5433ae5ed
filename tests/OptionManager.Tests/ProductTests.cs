/*
 * Tests reading product manifests into a RoboticsOption, along with the readers and validators
 * around it. Most cases use the RobotWare 6.4.1 manifest in TestData, with small generated
 * manifests for version, platform and id cases. The tests pin down product, category and feature
 * fields, errors on duplicate and missing input, product dependencies with version bounds and
 * platforms, manifest validation and the settings file reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OptionManager;
using Xunit;

namespace OptionManager.Tests
{
    public class ProductTests
    {
        [Fact]
        public void AddProductReadsProductCategoriesAndFeatures()
        {
            RoboticsOption option = new RoboticsOption();
            option.AddProduct(TestData.ManifestPath);

            ProductInformation product = option.ProductInfo.Single();
            Assert.Equal("RobotWare", product.Name);
            Assert.Equal("6.4.1", product.Version);
            Assert.Equal("Dravevio.RobotWare", product.Id);
            // Categories keep manifest order, and each lists the feature ids of its groups in
            // order, so Process holds Spot then Arc.
            Assert.Equal(new[] { "Process", "Sensors" }, option.CategoryNames);
            Assert.Equal(new[] { "Dravevio.Spot", "Dravevio.Arc" }, option.CategoryInfo.First().CategoryFeatures);
            Assert.Equal("Process", option.GetCategoryName("Dravevio.Spot"));

            FeatureInformation arc = option.GetFeatureInformation("Dravevio.Arc");
            Assert.Equal("Arc Welding", arc.Name);
            Assert.Equal(FeatureType.RobotFeature, arc.Classification);
            Assert.Equal(2, arc.MaximumUsage);
            // The key id keeps the ##ROBOT_ID## token as read, and the key id file tests show it
            // filled with the robot number only when written.
            Assert.Equal("ARC_##ROBOT_ID##", arc.FeatureIdKeyData.Single().Id);

            // A second AddProduct of the same manifest is refused with this exact message.
            OptionManagerException twice = Assert.Throws<OptionManagerException>(() => option.AddProduct(TestData.ManifestPath));
            Assert.Equal("Product Already Added", twice.Message);
        }

        [Fact]
        public void AddProductFromStreamReadsLikeFromPath()
        {
            RoboticsOption option = new RoboticsOption();
            // A stream must give the same result as the path, including rules (Vision's Or
            // dependency) and media packages.
            option.AddProduct(new MemoryStream(File.ReadAllBytes(TestData.ManifestPath)));

            Assert.Equal("Dravevio.RobotWare", option.ProductInfo.Single().Id);
            Assert.Equal(new[] { "Dravevio.CamA", "Dravevio.CamB" }, option.GetDependencyList("Dravevio.Vision").DependencyORFeatures);
            Assert.Equal("SafeMove", option.GetFeatureInformation("Dravevio.Safe").Name);
            Assert.Equal("vision-6.4.1.rpk", option.GetRobotPackage("Dravevio.Vision", Platform.Robot));
        }

        [Fact]
        public void AddProductRefusesMissingFileAndUnknownFeature()
        {
            RoboticsOption option = new RoboticsOption();
            Assert.Throws<OptionManagerException>(() => option.AddProduct(Path.Combine(Path.GetTempPath(), "missing.xml")));

            option.AddProduct(TestData.ManifestPath);
            // An id not in any added manifest throws, and the message contains the id.
            OptionManagerException unknown = Assert.Throws<OptionManagerException>(() => option.GetFeatureInformation("Dravevio.None"));
            Assert.Contains("Dravevio.None", unknown.Message);
        }

        [Fact]
        public void ManifestFilesGiveTheirTypesTheBaseProductAndTheRobotWareVersion()
        {
            string drive = TestData.WriteTemp(TestData.Manifest("Dravevio.Drive", "DriveSystem", "2.5"));
            List<string> manifests = new List<string> { drive, TestData.ManifestPath };

            // Types come back in input order, Integration for the Drive manifest and Base for
            // RobotWare. The base product manifest is the RobotWare path.
            Assert.Equal(new[] { "Integration", "Base" }, ProductInformation.GetAllProductTypes(manifests));
            Assert.Equal(TestData.ManifestPath, ProductManifestReader.GetBaseProductManifestFile(manifests));

            ProductManifestReader reader = ProductManifestReader.ProductManifestFileReader(TestData.ManifestPath);
            // RobotWare's version is found among the given products, and null comes back when none
            // of them is RobotWare.
            Assert.Equal("6.4.1", Utility.GetRobotWareVersion(new[] { ProductInformation.GetProductInformation(drive), reader.ProductInfo }));
            Assert.Null(Utility.GetRobotWareVersion(new[] { ProductInformation.GetProductInformation(drive) }));

            FeatureInformation safe = FeatureInformation.GetFeatureInformation(TestData.ManifestPath).First(feature => feature.Id == "Dravevio.Safe");
            Assert.True(safe.IsRequiresLicense);
            Assert.True(reader.FeaturesInfo.First().IsInternal);
        }

        [Fact]
        public void ProductDependencyListsTheDependencyProductsNotAdded()
        {
            RoboticsOption option = TestData.WithManifest();

            // The RobotWare manifest depends on DriveSystem, which is not added, so for
            // Platform.All the dependency is reported and listed by name.
            Assert.True(option.HasProductDependency(Platform.All));
            Assert.Equal("DriveSystem", option.GetProductDependency(Platform.All).Single().Name);
        }

        /// <summary>
        /// DriveSystem at 1.9 and at 3.0.1 fall outside the dependency's version bounds and leave
        /// it missing, while 2.5 lies inside and meets it.
        /// </summary>
        [Theory]
        [InlineData("1.9", true)]
        [InlineData("3.0.1", true)]
        [InlineData("2.5", false)]
        public void ProductDependencyChecksTheVersionBounds(string driveVersion, bool isMissing)
        {
            RoboticsOption option = TestData.WithManifest();
            option.AddProduct(TestData.Stream(TestData.Manifest("Dravevio.Drive", "DriveSystem", driveVersion)));

            Assert.Equal(isMissing, option.HasProductDependency(Platform.All));
        }

        [Fact]
        public void ProductDependencyWithoutMaxVersionIsCheckedForItsPlatformOnly()
        {
            RoboticsOption option = TestData.WithManifest();
            Assert.Equal("Tools", option.GetProductDependency(Platform.Windows).Single().Name);

            // Tools 9.0 meets the dependency because no upper bound applies, and for Linux the
            // dependency is not reported at all.
            option.AddProduct(TestData.Stream(TestData.Manifest("Dravevio.Tools", "Tools", "9.0")));
            Assert.False(option.HasProductDependency(Platform.Windows));
            Assert.False(option.HasProductDependency(Platform.Linux));
        }

        [Fact]
        public void ValidateProductManifestAcceptsOwnFeaturesAndRefusesOthers()
        {
            string features = "<Features><Feature Id=\"Dravevio.Arc\" Name=\"Arc\" /></Features>";
            ProductManifestValidator.ValidateProductManifest(TestData.WriteTemp(TestData.Manifest("Dravevio.Drive", "DriveSystem", "2.5", features)));

            Assert.Throws<ArgumentException>(() => ProductManifestValidator.ValidateProductManifest(Path.Combine(Path.GetTempPath(), "missing.xml")));
            // A product id or a feature id not starting with Dravevio is refused. The RobotWare
            // manifest is refused too, with a message about a license.
            Assert.Throws<InvalidProductManifestException>(() => ProductManifestValidator.ValidateProductManifest(
                TestData.WriteTemp(TestData.Manifest("Other.Drive", "DriveSystem", "2.5", features))));
            Assert.Throws<InvalidProductManifestException>(() => ProductManifestValidator.ValidateProductManifest(
                TestData.WriteTemp(TestData.Manifest("Dravevio.Drive", "DriveSystem", "2.5", features.Replace("Dravevio.Arc", "Other.Arc")))));
            InvalidProductManifestException licensed = Assert.Throws<InvalidProductManifestException>(() => ProductManifestValidator.ValidateProductManifest(TestData.ManifestPath));
            Assert.Contains("license", licensed.Message);
        }

        [Fact]
        public void ProductSettingsFileReaderReadsProductsAndFeatureStates()
        {
            // Settings use lower-case attribute names: innerName, version and id on products, and
            // id, state and displayName on features.
            string settings = "<DeploymentItems><Product innerName=\"RobotWare\" version=\"6.4.1\" id=\"Dravevio.RobotWare\"><Features>" +
                              "<Feature id=\"Dravevio.Arc\" state=\"2\" displayName=\"Arc Welding\" /><Feature id=\"Dravevio.Vision\" displayName=\"Vision\" />" +
                              "</Features></Product></DeploymentItems>";

            // The file reader and the stream reader are checked with the same assertions.
            foreach (ProductSettingsReader reader in new[] { ProductSettingsReader.ProductSettingsFileReader(TestData.WriteTemp(settings)),
                                                              ProductSettingsReader.ProductSettingsFileReader(TestData.Stream(settings)) })
            {
                ProductId product = reader.SettingsProducts.Single();
                Assert.Equal(new[] { "RobotWare", "6.4.1", "Dravevio.RobotWare" }, new[] { product.Name, product.Version, product.Id });
                // The state attribute becomes the Feature's number, and it is 0 when the attribute
                // is absent, as for Vision.
                Assert.Equal(new[] { new Feature("Dravevio.Arc", 2), new Feature("Dravevio.Vision", 0) }, reader.SettingsFeatures);
                Assert.Equal("Arc Welding", reader.SettingsFeatures.First().FeatureDisplayName);
            }

            // A document cut off after its root start tag is refused with OptionManagerException.
            Assert.Throws<OptionManagerException>(() => ProductSettingsReader.ProductSettingsFileReader(TestData.Stream("<DeploymentItems>")));
        }
    }
}
