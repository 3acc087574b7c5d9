/*
 * Signals that layout serialization failed, carrying a message and optionally the exception that
 * caused it.
 */
using System;

namespace BrariVan.Controls.Serialization
{
    /// <summary>
    /// Serialization is failed.
    /// </summary>
    [Serializable]
    public class LayoutSerializationException : Exception
    {
        public LayoutSerializationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
