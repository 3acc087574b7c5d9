using System;
using System.Runtime.Serialization;

namespace BrariVan.Shell.Contracts.Modularity.Validation
{
    /// <summary>
    /// Raised by a metadata validation rule when a component's metadata breaks it; the message
    /// says which rule.
    /// </summary>
    [Serializable]
    public class MetadataValidationException : Exception
    {
        public MetadataValidationException(string message) : base(message)
        {
        }

        protected MetadataValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
