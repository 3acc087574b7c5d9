/*
 * Marks an interface, once, with an application name that is turned at construction, after a null
 * check, into an ApplicationReference through its full-name constructor.
 */
using System;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
	[AttributeUsage(AttributeTargets.Interface, AllowMultiple = false)]
	internal sealed class ApplicationAttribute : Attribute
	{
		public ApplicationAttribute(
			[NotNull] string name)
		{
			if (name == null) throw new ArgumentNullException("name");

			this.Reference = new ApplicationReference(name);
		}

		public ApplicationReference Reference
		{
			get { return reference; }
			private set { reference = value; }
		}

		private ApplicationReference reference;
	}
}
