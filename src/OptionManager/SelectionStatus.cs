namespace OptionManager
{
    /// <summary>
    /// Describes the status of a feature selection
    /// </summary>
    public enum SelectionStatus
    {
        /// <summary>
        /// The first member is the zero value, so a fresh result reports All.
        /// </summary>
        All,
        CannotBeSelected,
        SelectionSuccess,
        MaximumUsageReached,
        ConflictsExists,
        DependencySatisfied
    }
}
