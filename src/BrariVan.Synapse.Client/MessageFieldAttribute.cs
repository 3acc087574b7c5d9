/*
 * Marks a property as a message field with a name and an order. One is allowed per property, the
 * name must not be null, and the order is stored without any range check.
 */
using System;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	internal sealed class MessageFieldAttribute : Attribute
	{
		[NotNull] private string _name;

		public MessageFieldAttribute([NotNull] string name, int order)
		{
			if (name == null) throw new ArgumentNullException("name", "[NullGuard] name is null.");
			Name  = name;
			Order = order;
		}

		[NotNull]
		public string Name
		{
			get { return _name ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.String BrariVan.Synapse.Client.MessageFieldAttribute::Name()' is null."); }
			private set { _name = value; }
		}

		public int Order { get; private set; }
	}
}
