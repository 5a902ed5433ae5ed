/*
 * Holds a feature id, a robot number and a display name, and defines equality so that two
 * instances with the same id (compared without regard to case) and the same robot number count as
 * the same entry, for example as keys in a dictionary or hash set.
 */
using System;
using System.Xml.XPath;
    
namespace OptionManager
{
    /// <summary>
    /// Feature database class. This is used by the installer to mark features to be uninstalled/installed/
    /// upgraded/downgraded.
    /// </summary>
    public sealed class Feature
    {
        string featureId;
        int robotNumber;
        string featureDisplayName;

        public string FeatureId
        {
            get
            {
                return featureId;
            }
            set
            {
                featureId = value;
            }
        }

        public int RobotNumber
        {
            get
            {
                return robotNumber;
            }
            set
            {
                robotNumber = value;
            }
        }

        public Feature()
        {
        }

        
        public string FeatureDisplayName
        {
            get
            {
                return featureDisplayName;
            }
            set
            {
                featureDisplayName = value;
            }
        }

        public Feature(string featureId, int robotNumber)
        {
            this.FeatureId = featureId;
            this.RobotNumber = robotNumber;
        }

        /// <summary>
        /// Only instances of exactly the same runtime type can be equal, and FeatureId must be
        /// non-null on both sides because each is lowercased before the comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType()) return false; 
            Feature feature = (Feature)obj;

            //Compares the feature id (ignoring case) and the robot number.
            return (string.Equals(this.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture),
                            feature.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                    && this.RobotNumber == feature.RobotNumber); 
                                                                      
        }

        /// <summary>
        /// Uses the same invariant lowercasing as Equals so that equal features hash alike; for
        /// example, ids "Abc" and "ABC" with robot number 2 give the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            //Calculating the hash code for each data.
            return  this.FeatureId.ToLower(System.Globalization.CultureInfo.InvariantCulture).GetHashCode() 
                    ^ this.RobotNumber.GetHashCode(); 
        }
    }
}
