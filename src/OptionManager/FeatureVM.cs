/*
 * A plain data holder for one feature, with settable properties and three lists that link it to
 * other FeatureVM objects as conflicts and as And and Or dependencies.
 */
using System.Collections.Generic;

namespace OptionManager
{
    public class FeatureVM
    {        
        private string _id;
        private int _robotNumber;
        private string _displayName;
        private string _type;
        private bool _requiresLicense;
        /// <summary>
        /// None of the three feature lists is created here, so each stays null until a caller
        /// assigns one, and code that reads them must allow for that.
        /// </summary>
        private ICollection<FeatureVM> _conflictFeatures;
        private ICollection<FeatureVM> _dependantAndFeatures;
        private ICollection<FeatureVM> _dependantOrFeatures;

        public string ID { get { return _id; } set { _id = value; } }
        public int RobotNumber { get { return _robotNumber; } set { _robotNumber =value; } }       
        public string DisplayName { get { return _displayName; } set { _displayName = value; } }       
        public string Type { get { return _type; }   set { _type =value; }    }              
        public bool RequiresLicense { get { return _requiresLicense; } set { _requiresLicense = value; } }       
        public ICollection<FeatureVM> ConflictFeatures { get { return _conflictFeatures; } set { _conflictFeatures = value; } }        
        public ICollection<FeatureVM> AndDepFeatures { get { return _dependantAndFeatures; } set { _dependantAndFeatures = value; } }       
        public ICollection<FeatureVM> OrDepFeatures { get { return _dependantOrFeatures; } set { _dependantOrFeatures = value; } }
    }
}
