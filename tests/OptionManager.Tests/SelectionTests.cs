/*
 * Exercises feature selection on a RoboticsOption that has a product manifest loaded, checking how
 * SetFeature, SelectFeature, UnSetFeature and GetConflictFeatures report dependency choices,
 * conflicts, per-robot usage limits and licensing. Most tests start from TestData.WithManifest, so
 * their expected feature ids come from the manifest file in the output Data folder; one test
 * builds its manifest inline. Selection state lives in the option object, so within a test each
 * assertion sees what earlier calls selected, removed or cleared, and the order of steps matters.
 */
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

            // This feature has exactly one way to satisfy its dependencies, and SetFeature applies
            // it together with the feature, so Dravevio.Base ends up selected as well.
            SelectionItems items = option.SetFeature(new Feature("Dravevio.Arc", 1));

            Assert.Single(items.DependencySelections);
            Assert.Contains(new Feature("Dravevio.Arc", 1), option.SelectedFeatures);
            Assert.Contains("Dravevio.Base", option.SelectedFeatures.Select(feature => feature.FeatureId));

            // ClearSelection also removes the dependency that was pulled in with the requested
            // feature.
            option.ClearSelection();
            Assert.Empty(option.SelectedFeatures);

            // A RoboticsOption with no product added throws with this exact message instead of
            // returning a status.
            OptionManagerException noProduct = Assert.Throws<OptionManagerException>(() => new RoboticsOption().SetFeature(new Feature("Dravevio.Arc", 1)));
            Assert.Equal("Product Info is null", noProduct.Message);
        }

        [Fact]
        public void SetFeatureOffersEachDependencySelectionAndSettingOneRemovesItsConflicts()
        {
            RoboticsOption option = TestData.WithManifest();

            // Each DependencySelection holds the requested feature plus one alternative, so taking
            // the first id that is not Vision gives CamA for the first selection and CamB for the
            // second.
            SelectionItems items = option.SetFeature(new Feature("Dravevio.Vision", 0));
            Assert.Equal(new[] { "Dravevio.CamA", "Dravevio.CamB" },
                         items.DependencySelections.Select(selection => selection.Selection.First(feature => feature.FeatureId != "Dravevio.Vision").FeatureId));

            // The DependencySelection overload of SetFeature applies every feature in the chosen
            // alternative at once.
            option.SetFeature(items.DependencySelections.First());
            Assert.Contains("Dravevio.CamA", option.SelectedFeatures.Select(feature => feature.FeatureId));

            // With CamA selected, asking for CamB is not applied: the status reports the conflict
            // and ConflictFeatures names CamA.
            SelectionItems conflict = option.SetFeature(new Feature("Dravevio.CamB", 0));
            Assert.Equal(SelectionStatus.ConflictsExists, conflict.Status);
            Assert.Equal("Dravevio.CamA", conflict.ConflictFeatures.Single().FeatureId);

            option.UnSetFeature(new[] { new Feature("Dravevio.CamB", 0) });
            // Setting the other alternative returns the conflicting features it displaced, here
            // CamA, and the next two asserts check that CamA is gone and CamB is in.
            Assert.Equal(new[] { "Dravevio.CamA" }, option.SetFeature(items.DependencySelections.Last()).Select(feature => feature.FeatureId));
            Assert.DoesNotContain("Dravevio.CamA", option.SelectedFeatures.Select(feature => feature.FeatureId));
            Assert.Contains("Dravevio.CamB", option.SelectedFeatures.Select(feature => feature.FeatureId));
        }

        [Fact]
        public void NestedDependencySelectionsKeepTheirAlternativesApart()
        {
            // One Feature element per single-letter id, so each combination can be turned into a
            // string and checked letter by letter.
            string features = string.Concat("R A B D E F G H I J K L M N".Split(' ').Select(id => "<Feature Id=\"" + id + "\" Name=\"" + id + "\" />"));
            // The checks below treat Or entries as alternatives and And entries as always
            // required, so B needs D plus one of N, E or F, and E and F each open their own nested
            // choice; no two of E, F and N may be selected together, nor H with I, J with K, or L
            // with M.
            string rules = "<Dependency Feature=\"R\"><Or Feature=\"A\" /></Dependency><Dependency Feature=\"A\"><Or Feature=\"B\" /></Dependency>" +
                           "<Dependency Feature=\"B\"><And Feature=\"D\" /><Or Feature=\"N\" /><Or Feature=\"E\" /><Or Feature=\"F\" /></Dependency>" +
                           "<Dependency Feature=\"D\"><Or Feature=\"J\" /><Or Feature=\"K\" /></Dependency>" +
                           "<Dependency Feature=\"E\"><And Feature=\"G\" /><Or Feature=\"L\" /><Or Feature=\"M\" /></Dependency>" +
                           "<Dependency Feature=\"F\"><Or Feature=\"H\" /><Or Feature=\"I\" /></Dependency>" +
                           "<Conflict><And Feature=\"E\" /><And Feature=\"F\" /><And Feature=\"N\" /></Conflict><Conflict><And Feature=\"H\" /><And Feature=\"I\" /></Conflict>" +
                           "<Conflict><And Feature=\"J\" /><And Feature=\"K\" /></Conflict><Conflict><And Feature=\"L\" /><And Feature=\"M\" /></Conflict>";
            RoboticsOption option = new RoboticsOption();
            option.AddProduct(TestData.Stream(TestData.Manifest("Dravevio.X", "X", "1.0", "<Features>" + features + "</Features><Rules>" + rules + "</Rules>")));

            // Each offered combination for R becomes a string of its ids, such as one holding R,
            // A, B, D, J and N.
            List<string> selections = option.SetFeature(new Feature("R", 0)).DependencySelections
                .Select(selection => string.Concat(selection.Selection.Select(feature => feature.FeatureId))).ToList();

            // Each two-letter string is a pair that must never share a combination.
            foreach (string excluding in new[] { "EF", "EN", "FN", "HI", "JK", "LM" })
            {
                Assert.DoesNotContain(selections, selection => selection.Contains(excluding[0]) && selection.Contains(excluding[1]));
            }
            Assert.All(selections.Where(selection => selection.IndexOfAny(new[] { 'H', 'I' }) >= 0), selection => Assert.Contains('F', selection));
            Assert.All(selections.Where(selection => selection.IndexOfAny(new[] { 'L', 'M' }) >= 0), selection => Assert.Contains('E', selection));
        }

        [Fact]
        public void RobotFeatureNeedsARobotNumberAndRespectsMaximumUsage()
        {
            RoboticsOption option = TestData.WithManifest();

            // Robot number 0 is refused by throwing ArgumentException rather than by a status.
            Assert.Throws<ArgumentException>(() => option.SetFeature(new Feature("Dravevio.Arc", 0)));

            option.SetFeature(new Feature("Dravevio.Arc", 1));
            option.SetFeature(new Feature("Dravevio.Arc", 2));
            // After robots 1 and 2, a third use of Arc hits the usage limit, and SetFeature and
            // SelectFeature both report it as a status instead of throwing.
            Assert.Equal(SelectionStatus.MaximumUsageReached, option.SetFeature(new Feature("Dravevio.Arc", 3)).Status);
            Assert.Equal(SelectionStatus.MaximumUsageReached, option.SelectFeature(new Feature("Dravevio.Arc", 3)).Status);

            // A hand-built selection for robot 3 reaches the limit through the other SetFeature
            // overload, which throws instead and leaves Arc for robot 3 unselected.
            DependencySelection thirdRobot = new DependencySelection(new Stack<Feature>(new[] { new Feature("Dravevio.Base", 0), new Feature("Dravevio.Arc", 3) }));
            Assert.Throws<OptionManagerException>(() => option.SetFeature(thirdRobot));
            Assert.DoesNotContain(new Feature("Dravevio.Arc", 3), option.SelectedFeatures);
        }

        [Fact]
        public void SetFeatureReportsTheSelectedFeaturesItConflictsWith()
        {
            RoboticsOption option = TestData.WithManifest();
            // Arc on robot 1 is selected first so that Spot on the same robot runs into it.
            option.SetFeature(new Feature("Dravevio.Arc", 1));

            SelectionItems items = option.SetFeature(new Feature("Dravevio.Spot", 1));

            Assert.Equal(SelectionStatus.ConflictsExists, items.Status);
            Assert.Equal(new Feature("Dravevio.Arc", 1), items.ConflictFeatures.Single());
            // GetConflictFeatures returns ids rather than Feature objects and works per robot, so
            // robot 2, with nothing selected, has none.
            Assert.Equal(new[] { "Dravevio.Arc" }, option.GetConflictFeatures("Dravevio.Spot", 1));
            Assert.Empty(option.GetConflictFeatures("Dravevio.Spot", 2));
            // A request that conflicts leaves the selection as it was.
            Assert.DoesNotContain(new Feature("Dravevio.Spot", 1), option.SelectedFeatures);
        }

        [Fact]
        public void SelectFeatureGivesTheDependenciesOrTheConflicts()
        {
            RoboticsOption option = TestData.WithManifest();

            // SelectFeature reports by id strings: OrFeatures lists the alternatives and
            // AndFeatures the required ids, rather than whole DependencySelections.
            OptionSelectionResult vision = option.SelectFeature(new Feature("Dravevio.Vision", 0));
            Assert.Equal(SelectionStatus.DependencySatisfied, vision.Status);
            Assert.Equal(new[] { "Dravevio.CamA", "Dravevio.CamB" }, vision.OrFeatures);
            Assert.Equal(new[] { "Dravevio.Base" }, option.SelectFeature(new Feature("Dravevio.Arc", 1)).AndFeatures);

            // Spot on robot 1 is reported as conflicting with the Arc requested for robot 1 just
            // above.
            OptionSelectionResult spot = option.SelectFeature(new Feature("Dravevio.Spot", 1));
            Assert.Equal(SelectionStatus.ConflictsExists, spot.Status);
            Assert.Equal(new[] { "Dravevio.Arc" }, spot.ConflictFeatures);

            // An id the manifest does not know gives CannotBeSelected as a status, while an option
            // with no product throws.
            Assert.Equal(SelectionStatus.CannotBeSelected, option.SelectFeature(new Feature("Dravevio.None", 0)).Status);
            Assert.Throws<OptionManagerException>(() => new RoboticsOption().SelectFeature(new Feature("Dravevio.Vision", 0)));
        }

        [Fact]
        public void UnSetFeatureReturnsTheSelectedFeaturesThatDependOnIt()
        {
            RoboticsOption option = TestData.WithManifest();
            // Selects Vision with its first alternative, CamA.
            option.SetFeature(option.SetFeature(new Feature("Dravevio.Vision", 0)).DependencySelections.First());

            // UnSetFeature returns the selected features that depend on the removed one, so the
            // caller can remove them in turn.
            IEnumerable<Feature> dependents = option.UnSetFeature(new Feature("Dravevio.CamA", 0));
            Assert.Contains("Dravevio.Vision", dependents.Select(feature => feature.FeatureId));

            // Removing those dependents empties the selection.
            option.UnSetFeature(dependents);
            Assert.Empty(option.SelectedFeatures);

            RoboticsOption internalFeatures = new RoboticsOption();
            // A manifest with one feature and no rules.
            internalFeatures.AddProduct(TestData.Stream(TestData.Manifest("Dravevio.X", "X", "1.0", "<Features><Feature Id=\"IntA\" Name=\"A\" /></Features>")));
            internalFeatures.SetFeature(new Feature("IntA", 0));
            // With nothing depending on it, the result holds just the removed feature itself.
            Assert.Equal(new[] { new Feature("IntA", 0) }, internalFeatures.UnSetFeature(new Feature("IntA", 0)));
        }

        [Fact]
        public void LicenceIsRefusedSoALicensedFeatureCannotBeSet()
        {
            RoboticsOption option = TestData.WithManifest();

            // The manifest file is not a licence and a one-byte stream cannot be read as one;
            // ThrowsAny accepts any exception type for these, while a missing file must give
            // OptionManagerException.
            Assert.ThrowsAny<Exception>(() => option.LoadLicense(TestData.ManifestPath));
            Assert.ThrowsAny<Exception>(() => option.LoadLicense(new MemoryStream(new byte[] { 1 })));
            Assert.Throws<OptionManagerException>(() => option.LoadLicense(Path.Combine(Path.GetTempPath(), "missing.lic")));
            // Failed loads leave no licence and no serial number behind.
            Assert.Empty(option.GetAddedLicenses());
            Assert.Null(option.RobotWareLicenseSerialNumber);

            // With no licence loaded, setting this feature throws with a licence message and
            // selects nothing.
            OptionManagerException refused = Assert.Throws<OptionManagerException>(() => option.SetFeature(new Feature("Dravevio.Safe", 0)));
            Assert.Contains("License is required", refused.Message);
            Assert.Empty(option.SelectedFeatures);
        }
    }
}
