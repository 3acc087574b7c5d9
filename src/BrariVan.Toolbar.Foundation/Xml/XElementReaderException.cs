/*
 * Exception thrown by XElementReader's strict reads with the standard constructor set. The reader
 * passes its general message and keeps the underlying error as the inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Foundation.Xml
{
    [Serializable]
    public class XElementReaderException : Exception
    {
        public XElementReaderException()
        {
        }

        public XElementReaderException(string message) : base(message)
        {
        }

        public XElementReaderException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Lets the [Serializable] exception be rebuilt from serialized data.
        /// </summary>
        protected XElementReaderException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }
}
