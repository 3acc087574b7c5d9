/*
 * Thrown when an instruction cannot produce its output file, either because the origin file is
 * missing or because the hash does not match. The protected constructor supports serialization.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.Installation
{
    [Serializable]
    public class PatchingException : Exception
    {
        public PatchingException()
        {
        }

        public PatchingException(string message) : base(message)
        {
        }

        public PatchingException(string message, Exception inner) : base(message, inner)
        {
        }

        protected PatchingException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
