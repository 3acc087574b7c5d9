/*
 * Derives from MessagingException, so a catch for MessagingException also receives it. It requires
 * a non-null message and, in the two-argument form, a non-null inner exception.
 */
using System;

namespace BrariVan.Synapse.Client
{
	[Serializable]
	internal sealed class RequestTargetUnavailableException : MessagingException
	{
		public RequestTargetUnavailableException(string message) : base(message)
		{
			if (message == null) throw new ArgumentNullException("message", "[NullGuard] message is null.");
		}

		public RequestTargetUnavailableException(string message, Exception inner) : base(message, inner)
		{
			if (message == null) throw new ArgumentNullException("message", "[NullGuard] message is null.");
			if (inner == null) throw new ArgumentNullException("inner", "[NullGuard] inner is null.");
		}
	}	
}
