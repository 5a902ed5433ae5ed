/*
 * Result types returned from feature selection. DependencySelection wraps a stack of features, and
 * SelectionItems gathers a status, conflicting features and any number of dependency selections.
 * OptionSelectionResult carries a status with And, Or and conflict lists of strings. Setters and
 * list fields are internal, so only this assembly fills them.
 */
using System.Collections;
using System.Collections.Generic;

namespace OptionManager
{
    /// <summary>
    /// Describes the selection result
    /// </summary>
    public sealed class DependencySelection
    {
        Stack<Feature> _selections;
        public Stack<Feature> Selection { get { return _selections; } }
        /// <summary>
        /// Keeps the given stack itself, not a copy, so later pushes or pops by the caller show
        /// through Selection.
        /// </summary>
        public DependencySelection(Stack<Feature> stack)
        {
            _selections = stack;
        }
    }
    public sealed class SelectionItems
    {
        public SelectionItems()
        {
            ConflictFeatures = new List<Feature>();
            DependencySelections = new List<DependencySelection>();
        }
        SelectionStatus _status;
        public SelectionStatus Status { get { return _status; } internal set { _status = value; } }
        ICollection<Feature> _conflictFeatures;
        public ICollection<Feature> ConflictFeatures {get{return _conflictFeatures;}internal set{_conflictFeatures = value;}}
        ICollection<DependencySelection> _dependencySelections;
        public ICollection<DependencySelection> DependencySelections { get { return _dependencySelections; } internal set { _dependencySelections = value; } }
    }

    public sealed class OptionSelectionResult
    {
        /// <summary>
        /// The lists start empty, so the read-only properties return no null unless assembly code
        /// reassigns the fields.
        /// </summary>
        public OptionSelectionResult()
        {
            _andFeatures = new List<string>();
            _orFeatures = new List<string>();
            _conflictFeatures = new List<string>();
        }
        internal List<string> _andFeatures;
        internal List<string> _orFeatures;
        internal List<string> _conflictFeatures;
        public IEnumerable<string> AndFeatures
        {
            get { return _andFeatures; }
        }
        public IEnumerable<string> OrFeatures
        {
            get { return _orFeatures; }
        }
        public ICollection<string> ConflictFeatures
        {
            get { return _conflictFeatures; }
        }
        SelectionStatus _status;
        public SelectionStatus Status { get { return _status; } internal set { _status = value; } }      
    }
}
