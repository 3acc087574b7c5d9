/*
 * Marks a client interface with the concrete class that ClientOptions uses when no implementation
 * type is passed. At most one is allowed per interface, and the named type must not be null.
 */
using System;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
	[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
	internal sealed class ImplementationAttribute : Attribute
	{
		[NotNull] private Type _type;

		public ImplementationAttribute([NotNull] Type type)
		{
			if (type == null) throw new ArgumentNullException("type", "[NullGuard] type is null.");
			Type = type;
		}

		[NotNull]
		public Type Type
		{
			get { return _type ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.Type BrariVan.Synapse.Client.ImplementationAttribute::Type()' is null."); }
			private set { _type = value; }
		}
	}
}
