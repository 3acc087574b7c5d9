/*
 * Exception for a transport channel that has disconnected, with the usual constructor set; the
 * Serializable attribute and protected serialization constructor let it be serialized with its
 * base data.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Synapse.Client.Protocol.Internal.Transport
{
	[Serializable]
	internal class TransportChannelDisconnectedException : Exception
	{
		public TransportChannelDisconnectedException()
		{
		}

		public TransportChannelDisconnectedException(string message) : base(message)
		{
		}

		public TransportChannelDisconnectedException(string message, Exception inner) : base(message, inner)
		{
		}

		protected TransportChannelDisconnectedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
