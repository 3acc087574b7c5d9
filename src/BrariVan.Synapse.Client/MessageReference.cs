/*
 * Strong reference to a message type, built from a full name or from namespace, name and version.
 * The base constructor runs before these null checks, so it receives any null argument first.
 */
using System;

namespace BrariVan.Synapse.Client
{
	public sealed class MessageReference : BaseStrongReference
	{
		public MessageReference(string fullName)
			: base(fullName)
		{
			if (fullName == null) throw new ArgumentNullException("fullName", "[NullGuard] fullName is null.");
		}

		public MessageReference(string @namespace, string name, int version)
			: base(@namespace, name, version)
		{
			if (@namespace == null) throw new ArgumentNullException("namespace", "[NullGuard] namespace is null.");
			if (name == null) throw new ArgumentNullException("name", "[NullGuard] name is null.");
		}
	}
}
