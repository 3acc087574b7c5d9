/*
 * Names an action on a method or interface, at most once per target and inherited by derived
 * members; a null name is rejected, and the name cannot be changed afterward.
 */
using System;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
	[AttributeUsage(
		AttributeTargets.Method | AttributeTargets.Interface,
		AllowMultiple = false,
		Inherited = true)]
	internal class ActionAttribute : Attribute
	{
		public ActionAttribute(
			[NotNull] string name)
		{
			if (name == null) throw new ArgumentNullException("name");

			this.Name = name;
		}

		public string Name
		{
			get { return name; }
			private set { name = value; }
		}

		private string name;
	}
}
