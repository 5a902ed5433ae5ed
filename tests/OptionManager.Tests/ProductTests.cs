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
            Assert.Equal(new[] { "Process", "Sensors" }, option.CategoryNames);
            Assert.Equal(new[] { "Dravevio.Spot", "Dravevio.Arc" }, option.CategoryInfo.First().CategoryFeatures);
            Assert.Equal("Process", option.GetCategoryName("Dravevio.Spot"));

            FeatureInformation arc = option.GetFeatureInformation("Dravevio.Arc");
            Assert.Equal("Arc Welding", arc.Name);
            Assert.Equal(FeatureType.RobotFeature, arc.Classification);
            Assert.Equal(2, arc.MaximumUsage);
            Assert.Equal("ARC_##ROBOT_ID##", arc.FeatureIdKeyData.Single().Id);

            OptionManagerException twice = Assert.Throws<OptionManagerException>(() => option.AddProduct(TestData.ManifestPath));
            Assert.Equal("Product Already Added", twice.Message);
        }
    }
}
