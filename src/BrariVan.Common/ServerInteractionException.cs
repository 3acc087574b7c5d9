/*
 * Serializable exception for failures in server interaction, with message,
 * message-plus-inner-exception and deserialization constructors that pass straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Common {
	[Serializable]
	public class ServerInteractionException:Exception {
		public ServerInteractionException(string message):base(message) {}
		public ServerInteractionException(string message, Exception innerException):base(message, innerException) {}
		protected ServerInteractionException(SerializationInfo info, StreamingContext context) :base(info, context) { }
	}
}
