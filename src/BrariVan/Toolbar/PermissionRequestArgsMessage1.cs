using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Encapsulates the permission request and grant arguments.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.PermissionRequestArgs.1")]
	public class PermissionRequestArgsMessage1
	{
		private PermissionRequestArgsMessage1() { }

		/// <summary>The component/application's domain.</summary>
		[MessageField("Domain", 0)]
		public string Domain { get; private set; }

		/// <summary>Prepares to build a new instance of PermissionRequestArgsMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by PermissionRequestArgsMessage1.NewBuilder() for building new
		/// instances of PermissionRequestArgsMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _domain;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
			}

			/// <summary>Constructs an instance of PermissionRequestArgsMessage1.</summary>
			public PermissionRequestArgsMessage1 Build()
			{
				var message = new PermissionRequestArgsMessage1();
				message.Domain = _domain;
				return message;
			}

			/// <summary>The component/application's domain.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetDomain(string value)
			{ _domain = value; return this; }
		}

	}
}
