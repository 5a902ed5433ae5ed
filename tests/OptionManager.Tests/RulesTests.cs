/*
 * Tests RulesInformation, which reads a manifest's Dependency and Conflict rules from a path or a
 * stream and answers per feature. It gives And and Or dependency lists, conflict lists, and null
 * for a feature with no rule. Conflict groups and trailing wildcards are expanded over the
 * manifest's features.
 */
using OptionManager;
using Xunit;

namespace OptionManager.Tests
{
    public class RulesTests
    {
        [Fact]
        public void ConstraintsInformationReadsDependenciesAndConflicts()
        {
            RulesInformation rules = RulesInformation.GetConstraintsInformation(TestData.ManifestPath);

            Assert.Equal(new[] { "Dravevio.Base" }, rules.GetDependency("Dravevio.Arc").DependencyAndFeatures);
            Assert.Empty(rules.GetDependency("Dravevio.Arc").DependencyORFeatures);
            Assert.Equal(new[] { "Dravevio.CamA", "Dravevio.CamB" }, rules.GetDependency("Dravevio.Vision").DependencyORFeatures);
            // A feature with no rule gives null, not an empty Dependency or Conflict.
            Assert.Null(rules.GetDependency("Dravevio.Base"));
            Assert.Equal(new[] { "Dravevio.Arc" }, rules.GetConflicts("Dravevio.Spot").ConflictFeatures);
            Assert.Null(rules.GetConflicts("Dravevio.Vision"));
        }

        [Fact]
        public void ConflictGroupAppliesToEachMemberAndNamedConflictOneWay()
        {
            RulesInformation rules = RulesInformation.GetConstraintsInformation(TestData.Stream(System.IO.File.ReadAllText(TestData.ManifestPath)));

            // A conflict group makes each member conflict with the others but not with itself.
            Assert.Equal(new[] { "Dravevio.CamB" }, rules.GetConflicts("Dravevio.CamA").ConflictFeatures);
            Assert.Equal(new[] { "Dravevio.CamA" }, rules.GetConflicts("Dravevio.CamB").ConflictFeatures);
            // Spot's conflict with Arc is not mirrored, so Arc gets an entry with an empty list.
            Assert.Empty(rules.GetConflicts("Dravevio.Arc").ConflictFeatures);
        }

        [Fact]
        public void WildcardsExpandOverTheManifestFeaturesAndMustEndTheId()
        {
            string features = "<Features><Feature Id=\"Dravevio.Cam1\" /><Feature Id=\"Dravevio.Cam2\" /><Feature Id=\"Dravevio.Arc\" /><Feature Id=\"Acme.Dravevio.Cam3\" /></Features>";
            // Dravevio.Cam* expands to Cam1 and Cam2 only. Acme.Dravevio.Cam3 does not start with
            // the prefix, and Arc does not match it.
            string rules = "<Rules><Dependency Feature=\"Dravevio.Cam*\"><And Feature=\"Dravevio.Arc\" /></Dependency>" +
                           "<Conflict><And Feature=\"Dravevio.Cam*\" /></Conflict></Rules>";
            RulesInformation information = RulesInformation.GetConstraintsInformation(TestData.Stream(TestData.Manifest("Dravevio.X", "X", "1.0", features + rules)));

            Assert.Equal(new[] { "Dravevio.Arc" }, information.GetDependency("Dravevio.Cam2").DependencyAndFeatures);
            Assert.Contains("Dravevio.Cam2", information.GetConflicts("Dravevio.Cam1").ConflictFeatures);
            Assert.DoesNotContain("Dravevio.Arc", information.GetConflicts("Dravevio.Cam1").ConflictFeatures);
            Assert.Null(information.GetDependency("Acme.Dravevio.Cam3"));
            Assert.DoesNotContain("Acme.Dravevio.Cam3", information.GetConflicts("Dravevio.Cam1").ConflictFeatures);

            // Members listed under a named conflict, wildcard-expanded or not, are asserted to
            // conflict with each other, so Arc lists Cam1.
            RulesInformation named = RulesInformation.GetConstraintsInformation(TestData.Stream(TestData.Manifest("Dravevio.X", "X", "1.0", features +
                "<Rules><Conflict Feature=\"Dravevio.Spot\"><And Feature=\"Dravevio.Cam*\" /><And Feature=\"Dravevio.Arc\" /></Conflict></Rules>")));
            Assert.Contains("Dravevio.Cam1", named.GetConflicts("Dravevio.Arc").ConflictFeatures);

            // Moving the star into the middle of the id fails the read, and the message names the
            // bad id.
            OptionManagerException refused = Assert.Throws<OptionManagerException>(() => RulesInformation.GetConstraintsInformation(
                TestData.Stream(TestData.Manifest("Dravevio.X", "X", "1.0", features + rules.Replace("Dravevio.Cam*\"><And", "Dravevio.*Cam\"><And")))));
            Assert.Contains("Dravevio.*Cam", refused.Message);
        }
    }
}
