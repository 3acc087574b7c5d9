/*
 * The application counterpart of ActionReference: it has the same two constructors and the same
 * base type, and its null checks run only after the base constructor has already taken the
 * arguments.
 */
using System;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
	public sealed class ApplicationReference : BaseStrongReference
	{
		public ApplicationReference(
			[NotNull] string fullName)
			: base(fullName)
		{
			if (fullName == null) throw new ArgumentNullException("fullName");
		}

		public ApplicationReference(
			[NotNull] string @namespace,
			[NotNull] string name,
			int version)
			: base(@namespace, name, version)
		{
			if (@namespace == null) throw new ArgumentNullException("namespace");
			if (name == null) throw new ArgumentNullException("name");
		}
	}
}
