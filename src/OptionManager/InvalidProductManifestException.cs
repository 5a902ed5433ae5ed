using System;
using System.Runtime.Serialization;

namespace OptionManager
{
    /// <summary>
    /// Exception type for the case when there is something wrong with the product manifest being read.
    /// </summary>
    [Serializable]
    public class InvalidProductManifestException : Exception
    {
        /// <summary>
        /// See <see cref="Exception.Exception()"/>.
        /// </summary>
        public InvalidProductManifestException()
            : base()
        {
        }

        /// <summary>
        /// See <see cref="Exception.Exception(string)"/>.
        /// </summary>
        /// <param name="message"></param>
        public InvalidProductManifestException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// See <see cref="Exception.Exception(string,Exception)"/>.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public InvalidProductManifestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// See <see cref="Exception.Exception(SerializationInfo,StreamingContext)"/>.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected InvalidProductManifestException(SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
