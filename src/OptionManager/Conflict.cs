using System;
using System.Collections.Generic;

namespace OptionManager
{
    /// <summary>
    /// Holds the features that conflict with a feature.
    /// </summary>
    public class Conflict
    {
        private String featureId;
        /// <summary>
        /// Starts empty rather than null, so a conflict with no entries enumerates as empty unless
        /// the setter replaces the list.
        /// </summary>
        private List<String> conflictFeatures = new List<String>();

        /// <summary>
        /// Gets the id of the feature that has the conflicts.
        /// </summary>
        public String FeatureId
        {
            get { return featureId; }
            internal set { featureId = value; }
        }

        /// <summary>
        /// Gets the conflicting features.
        /// </summary>
        public List<String> ConflictFeatures
        {
            get { return conflictFeatures; }
            internal set { conflictFeatures = value; }
        }
    }
}
