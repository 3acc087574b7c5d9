/*
 * Exception for failures while handling intents. The action host throws it for an unknown
 * requester or an unknown action, and catches it when a message cannot be built from an intent.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Opus.Service.Contracts
{
  [Serializable]
  public sealed class OpusException : Exception
  {
    public OpusException() { }

    public OpusException(string message) : base(message) { }

    /// <summary>
    /// Appends the key to the text, so ("Bad value", "qty") gives "Bad value, IntentKey=qty".
    /// </summary>
    public OpusException(string message, string intentKey) : base(string.Format("{0}, IntentKey={1}", message, intentKey)) { }

    public OpusException(string message, Exception inner) : base(message, inner) { }

    private OpusException(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
