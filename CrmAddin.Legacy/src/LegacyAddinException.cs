/*
 * Exception type for failed legacy addin operations, with the standard constructor set plus one
 * that formats an operation, error code and description.
 */
using System;
using System.Runtime.Serialization;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class LegacyAddinException : Exception
    {
        /// <summary>
        /// For example ("Load", "5", "not found") gives "Load failed with error 5. not found".
        /// </summary>
        public LegacyAddinException(string operation, string code, string description)
            : base($"{operation} failed with error {code}. {description}")
        { }

        public LegacyAddinException()
            : base("Legacy addin operation failed.")
        { }

        public LegacyAddinException(string message)
            : base(message)
        { }

        public LegacyAddinException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected LegacyAddinException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}
