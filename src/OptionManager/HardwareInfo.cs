/*
 * Holds a robot's number and the feature ids of its sub options as plain settable properties with
 * no checks. SubOptions stays null unless set, as in the key id test that sets only RobotNumber.
 */
namespace OptionManager
{
    using System.Collections.Generic;

    /// <summary>
    /// Contains the robot number and the sub options of a robot.
    /// </summary>
    public sealed class HardwareInfo
    {
        private int robotNumber;
        private ICollection<string> subOptions;

        public int RobotNumber
        {
            get
            {
                return this.robotNumber;
            }
            set
            {
                this.robotNumber = value;
            }
        }

        public ICollection<string> SubOptions
        {
            get
            {
                return this.subOptions;
            }
            set
            {
                this.subOptions = value;
            }
        }
    }
}
