using System;
using System.Runtime.Serialization;

namespace OptionManager
{
    /// <summary>
    /// Exception type for all OptionManager exceptions.
    /// </summary>
    [Serializable]
    public class OptionManagerException : Exception
    {
        /// <summary>
        /// The default constructor. See <see cref="Exception.Exception()"/>.
        /// </summary>
        public OptionManagerException()
            : base()
        {
        }

        /// <summary>
        /// See <see cref="Exception.Exception(string)"/>.
        /// </summary>
        public OptionManagerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// See <see cref="Exception.Exception(string,Exception)"/>.
        /// </summary>
        public OptionManagerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// See <see cref="Exception.Exception(SerializationInfo,StreamingContext)"/>.
        /// </summary>
        protected OptionManagerException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
