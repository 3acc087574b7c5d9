/*
 * Serializable exception for messaging failures such as a failed connect. The base constructor
 * runs before the null checks, and both message and inner are required.
 */
using System;

namespace BrariVan.Synapse.Client
{
	[Serializable]
	internal class MessagingException : Exception
	{
		public MessagingException(string message)
			: base(message)
		{
			if (message == null) throw new ArgumentNullException("message", "[NullGuard] message is null.");
		}

		public MessagingException(string message, Exception inner)
			: base(message, inner)
		{
			if (message == null) throw new ArgumentNullException("message", "[NullGuard] message is null.");
			if (inner == null) throw new ArgumentNullException("inner", "[NullGuard] inner is null.");
		}
	}
}
