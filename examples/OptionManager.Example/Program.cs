/*
 * Loads a product manifest into one RoboticsOption, prints its product and categories, selects
 * features, then hands the same selected-feature list and option object to three FileGenerator
 * calls that write a system file, a settings file and a key id file. The selection runs in order:
 * two direct SetFeature calls, a vision feature whose returned dependency choices are printed,
 * then the first of those choices is applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OptionManager;

namespace OptionManager.Example
{
    /// <summary>
    /// Reads a product manifest, selects options for two robots and writes the system files.
    /// Usage: OptionManager.Example [manifest] [output folder]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With no arguments, the manifest is RobotWare.xml in the application's base directory
            // and output goes to the current working directory.
            string manifestPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "RobotWare.xml");
            string outputFolder = args.Length > 1 ? args[1] : Directory.GetCurrentDirectory();

            RoboticsOption option = new RoboticsOption();
            option.AddProduct(manifestPath);

            // First() throws InvalidOperationException if the manifest produced no product, so the
            // rest of Main assumes at least one.
            ProductInformation product = option.ProductInfo.First();
            Console.WriteLine("Product: " + product.Name + " " + product.Version + " (" + product.Id + ")");
            foreach (CategoryInformation category in option.CategoryInfo)
            {
                Console.WriteLine("Category " + category.Name + ": " + string.Join(", ", category.CategoryFeatures));
            }

            option.SetFeature(new Feature("Dravevio.Arc", 1));
            option.SetFeature(new Feature("Dravevio.Arc", 2));

            // The returned SelectionItems carry the dependency choices this feature opens; they
            // are listed here and the first is applied below, and First() throws if there are
            // none.
            SelectionItems vision = option.SetFeature(new Feature("Dravevio.Vision", 0));
            foreach (DependencySelection selection in vision.DependencySelections)
            {
                Console.WriteLine("Dependency selection: " + string.Join(", ", selection.Selection.Select(feature => feature.FeatureId)));
            }
            option.SetFeature(vision.DependencySelections.First());

            // Materialised once so the printed list and all three generated files see exactly the
            // same selection.
            List<Feature> selectedFeatures = option.SelectedFeatures.ToList();
            foreach (Feature feature in selectedFeatures)
            {
                Console.WriteLine("Selected: " + feature.FeatureId + " robot " + feature.RobotNumber);
            }
            Console.WriteLine("Robot packages: " + string.Join(", ", option.GetRobotPackages(Platform.Robot)));

            ProductId productId = new ProductId(product.Name, product.Version, product.Id);

            // The installation path is built as "products/" plus the product name, for example
            // "products/RobotWare".
            SystemFileProductInfo systemInfo = new SystemFileProductInfo(
                new SystemProductInfo { ProductInstallationPath = "products/" + product.Name, ProductIdentity = productId }, selectedFeatures);
            systemInfo.SystemFilePath = Path.Combine(outputFolder, "system.txt");
            systemInfo.SystemName = "Cell1";
            systemInfo.LicenseSerialNumber = "SN-42";
            systemInfo.ProductType = "RobotWare";
            systemInfo.RoboticsOptionObject = option;
            FileGenerator.GenerateSystemFile(new[] { systemInfo });

            string settingsPath = Path.Combine(outputFolder, "settings.xml");
            FileGenerator.GenerateSettingsFile(new SettingsFileInputData(settingsPath, selectedFeatures, new[] { productId }, option));

            KeyIdFileInputData keyIdInput = new KeyIdFileInputData(new[] { new ProductSelectedOptionsInfo(selectedFeatures, productId, product.ProductDescription) });
            keyIdInput.KeyIdFilePath = Path.Combine(outputFolder, "keyid.txt");
            keyIdInput.RoboticsOptionObject = option;
            keyIdInput.UniversalRobotsInfo = new List<UniversalRobotInfo>();
            // Robot numbers 1 and 2 here match the numbers passed to the two Dravevio.Arc features
            // above.
            keyIdInput.RobotsInfo = new List<HardwareInfo> { new HardwareInfo { RobotNumber = 1 }, new HardwareInfo { RobotNumber = 2 } };
            FileGenerator.GenerateKeyIdFile(keyIdInput);

            Console.WriteLine("System file: " + systemInfo.SystemFilePath);
            Console.WriteLine("Settings file: " + settingsPath);
            Console.WriteLine("Key id file: " + keyIdInput.KeyIdFilePath);
        }
    }
}
