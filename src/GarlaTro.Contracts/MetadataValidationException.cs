/*
 * Exception for metadata validation failures; its public constructors all set a fixed help link.
 */
using System;
using System.Runtime.Serialization;

namespace GarlaTro.Contracts
{

    [Serializable]
    public class MetadataValidationException : Exception
    {
        public MetadataValidationException()
        {
            Initialize();
        }
        public MetadataValidationException(string message) : base(message)
        {
            Initialize();
        }
        public MetadataValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
            Initialize();
        }
        /// <summary>
        /// Deserialization skips Initialize, so HelpLink is whatever the serialized data carried.
        /// </summary>
        protected MetadataValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        private void Initialize()
        {
            HelpLink = "http://wiki.example/display/WADK/GarlaTro+Analytic+Tools";
        }
    }
}
