/*
 * Attaches one message name to a class; the constructor rejects a null name, and the getter throws
 * if the backing field is null.
 */
using System;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
	/// <summary>
	/// Names the message class; one name per class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	internal sealed class MessageAttribute : Attribute
	{
		[NotNull] private string _name;
		public MessageAttribute([NotNull] string name)
		{
			if (name == null) throw new ArgumentNullException("name", "[NullGuard] name is null.");
			Name = name;
		}

		[NotNull]
		public string Name
		{
			// Throws InvalidOperationException instead of returning null, so readers of Name never
			// get a null value.
			get { return _name ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.String BrariVan.Synapse.Client.MessageAttribute::Name()' is null."); }
			private set { _name = value; }
		}
	}
}
