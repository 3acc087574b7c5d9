using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// List of granted permissions.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.PermissionCollection.1")]
	public class PermissionCollectionMessage1
	{
		private PermissionCollectionMessage1() { }

		/// <summary>The permissions.</summary>
		[MessageField("Permissions", 0)]
		public IEnumerable<string> Permissions { get; private set; }

		/// <summary>Prepares to build a new instance of PermissionCollectionMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by PermissionCollectionMessage1.NewBuilder() for building new
		/// instances of PermissionCollectionMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private IEnumerable<string> _permissions;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_permissions = new string[0];
			}

			/// <summary>Constructs an instance of PermissionCollectionMessage1.</summary>
			public PermissionCollectionMessage1 Build()
			{
				var message = new PermissionCollectionMessage1();
				message.Permissions = _permissions;
				return message;
			}

			/// <summary>The permissions.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetPermissions(IEnumerable<string> value)
			{ _permissions = value; return this; }
		}

	}
}
