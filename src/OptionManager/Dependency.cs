using System;
using System.Collections.Generic;

namespace OptionManager
{
    /// <summary>
    /// Holds the And and Or dependency features of a feature.
    /// </summary>
    public class Dependency
    {
        /// <summary>
        /// Identifies the dependent feature; the two lists below name the features it depends on.
        /// </summary>
        private String featureId;
        /// <summary>
        /// Both lists start empty rather than null, so a dependency without And or Or entries
        /// enumerates as empty unless a setter replaces the list.
        /// </summary>
        private List<String> dependencyAndFeatures = new List<String>();
        private List<String> dependencyORFeatures = new List<String>();

        /// <summary>
        /// Gets the id of the feature that has the dependency.
        /// </summary>
        public String FeatureId
        {
            get { return featureId; }
            internal set { featureId = value; }
        }

        /// <summary>
        /// Gets the features that all must be selected.
        /// </summary>
        public List<String> DependencyAndFeatures
        {
            get { return dependencyAndFeatures; }
            internal set { dependencyAndFeatures = value; }
        }

        /// <summary>
        /// Gets the features of which one must be selected.
        /// </summary>
        public List<String> DependencyORFeatures
        {
            get { return dependencyORFeatures; }
            internal set { dependencyORFeatures = value; }
        }
    }
}
