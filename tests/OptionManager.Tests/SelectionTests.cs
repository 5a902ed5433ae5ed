using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OptionManager;
using Xunit;

namespace OptionManager.Tests
{
    public class SelectionTests
    {
        [Fact]
        public void SetFeatureSetsItWithItsOnlyDependencySelection()
        {
            RoboticsOption option = TestData.WithManifest();

            SelectionItems items = option.SetFeature(new Feature("Dravevio.Arc", 1));

            Assert.Single(items.DependencySelections);
            Assert.Contains(new Feature("Dravevio.Arc", 1), option.SelectedFeatures);
            Assert.Contains("Dravevio.Base", option.SelectedFeatures.Select(feature => feature.FeatureId));

            option.ClearSelection();
            Assert.Empty(option.SelectedFeatures);
        }

        [Fact]
        public void SetFeatureOffersEachDependencySelectionAndSettingOneRemovesItsConflicts()
        {
            RoboticsOption option = TestData.WithManifest();

            SelectionItems items = option.SetFeature(new Feature("Dravevio.Vision", 0));
            Assert.Equal(new[] { "Dravevio.CamA", "Dravevio.CamB" },
                         items.DependencySelections.Select(selection => selection.Selection.First(feature => feature.FeatureId != "Dravevio.Vision").FeatureId));

            option.SetFeature(items.DependencySelections.First());
            Assert.Contains("Dravevio.CamA", option.SelectedFeatures.Select(feature => feature.FeatureId));

            SelectionItems conflict = option.SetFeature(new Feature("Dravevio.CamB", 0));
            Assert.Equal(SelectionStatus.ConflictsExists, conflict.Status);
            Assert.Equal("Dravevio.CamA", conflict.ConflictFeatures.Single().FeatureId);

            option.UnSetFeature(new[] { new Feature("Dravevio.CamB", 0) });
            Assert.Equal(new[] { "Dravevio.CamA" }, option.SetFeature(items.DependencySelections.Last()).Select(feature => feature.FeatureId));
            Assert.DoesNotContain("Dravevio.CamA", option.SelectedFeatures.Select(feature => feature.FeatureId));
            Assert.Contains("Dravevio.CamB", option.SelectedFeatures.Select(feature => feature.FeatureId));
        }

        [Fact]
        public void RobotFeatureNeedsARobotNumberAndRespectsMaximumUsage()
        {
            RoboticsOption option = TestData.WithManifest();

            Assert.Throws<ArgumentException>(() => option.SetFeature(new Feature("Dravevio.Arc", 0)));

            option.SetFeature(new Feature("Dravevio.Arc", 1));
            option.SetFeature(new Feature("Dravevio.Arc", 2));
            Assert.Equal(SelectionStatus.MaximumUsageReached, option.SetFeature(new Feature("Dravevio.Arc", 3)).Status);
            Assert.Equal(SelectionStatus.MaximumUsageReached, option.SelectFeature(new Feature("Dravevio.Arc", 3)).Status);
        }

        [Fact]
        public void SetFeatureReportsTheSelectedFeaturesItConflictsWith()
        {
            RoboticsOption option = TestData.WithManifest();
            option.SetFeature(new Feature("Dravevio.Arc", 1));

            SelectionItems items = option.SetFeature(new Feature("Dravevio.Spot", 1));

            Assert.Equal(SelectionStatus.ConflictsExists, items.Status);
            Assert.Equal(new Feature("Dravevio.Arc", 1), items.ConflictFeatures.Single());
            Assert.Equal(new[] { "Dravevio.Arc" }, option.GetConflictFeatures("Dravevio.Spot", 1));
            Assert.Empty(option.GetConflictFeatures("Dravevio.Spot", 2));
            Assert.DoesNotContain(new Feature("Dravevio.Spot", 1), option.SelectedFeatures);
        }

        [Fact]
        public void SelectFeatureGivesTheDependenciesOrTheConflicts()
        {
            RoboticsOption option = TestData.WithManifest();

            OptionSelectionResult vision = option.SelectFeature(new Feature("Dravevio.Vision", 0));
            Assert.Equal(SelectionStatus.DependencySatisfied, vision.Status);
            Assert.Equal(new[] { "Dravevio.CamA", "Dravevio.CamB" }, vision.OrFeatures);
            Assert.Equal(new[] { "Dravevio.Base" }, option.SelectFeature(new Feature("Dravevio.Arc", 1)).AndFeatures);

            OptionSelectionResult spot = option.SelectFeature(new Feature("Dravevio.Spot", 1));
            Assert.Equal(SelectionStatus.ConflictsExists, spot.Status);
            Assert.Equal(new[] { "Dravevio.Arc" }, spot.ConflictFeatures);

            Assert.Equal(SelectionStatus.CannotBeSelected, option.SelectFeature(new Feature("Dravevio.None", 0)).Status);
        }

        [Fact]
        public void UnSetFeatureReturnsTheSelectedFeaturesThatDependOnIt()
        {
            RoboticsOption option = TestData.WithManifest();
            option.SetFeature(option.SetFeature(new Feature("Dravevio.Vision", 0)).DependencySelections.First());

            IEnumerable<Feature> dependents = option.UnSetFeature(new Feature("Dravevio.CamA", 0));
            Assert.Contains("Dravevio.Vision", dependents.Select(feature => feature.FeatureId));

            option.UnSetFeature(dependents);
            Assert.Empty(option.SelectedFeatures);
        }

        [Fact]
        public void LicenceIsRefusedSoALicensedFeatureCannotBeSet()
        {
            RoboticsOption option = TestData.WithManifest();

            Assert.ThrowsAny<Exception>(() => option.LoadLicense(TestData.ManifestPath));
            Assert.ThrowsAny<Exception>(() => option.LoadLicense(new MemoryStream(new byte[] { 1 })));
            Assert.Throws<OptionManagerException>(() => option.LoadLicense(Path.Combine(Path.GetTempPath(), "missing.lic")));
            Assert.Empty(option.GetAddedLicenses());
            Assert.Null(option.RobotWareLicenseSerialNumber);

            OptionManagerException refused = Assert.Throws<OptionManagerException>(() => option.SetFeature(new Feature("Dravevio.Safe", 0)));
            Assert.Contains("License is required", refused.Message);
            Assert.Empty(option.SelectedFeatures);
        }
    }
}
