using System.Collections.Generic;

namespace OptionManager
{
    /// <summary>
    /// Hold the Media information context.
    /// </summary>
    public class MediaInformationContext
    {
        /// <summary>
        /// The string fields stay null until code in this assembly sets them; callers outside it
        /// can only read them.
        /// </summary>
        private string featureId;
        private string robotPackageName;
        private ICollection<Platform> platformTypes;
        private string packageDigest;

        /// <summary>
        /// Gets the feature id.
        /// </summary>
        /// <value>The feature id.</value>
        public string FeatureId
        {
            get { return featureId; }
            internal set { featureId = value; }
        }

        /// <summary>
        /// Gets the name of the robot package.
        /// </summary>
        /// <value>The name of the robot package.</value>
        public string RobotPackageName
        {
            get { return robotPackageName; }
            internal set { robotPackageName = value; }
        }

        /// <summary>
        /// Gets the platform types.
        /// </summary>
        /// <value>The platform types.</value>
        public ICollection<Platform> PlatformTypes
        {
            get { return platformTypes; }
            internal set { platformTypes = value; }
        }

        /// <summary>
        /// Gets the package digest.
        /// </summary>
        /// <value>The package digest.</value>
        public string PackageDigest
        {
            get { return packageDigest; }
            internal set { packageDigest = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaInformationContext"/> class.
        /// </summary>
        public MediaInformationContext()
        {
            // Start with an empty platform list so PlatformTypes is never null for a new instance,
            // even when no platforms are recorded.
            PlatformTypes = new List<Platform>();
        }
    }   
}
