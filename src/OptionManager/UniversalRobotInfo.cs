namespace OptionManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Contains the features selected for a universal robot.
    /// </summary>
    public sealed class UniversalRobotInfo
    {
        private ICollection<Feature> selectedFeatures;

        /// <summary>
        /// Null until set. The setter keeps the given collection itself.
        /// </summary>
        public ICollection<Feature> SelectedFeatures
        {
            get
            {
                return this.selectedFeatures;
            }
            set
            {
                this.selectedFeatures = value;
            }
        }
    }
}
