using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Response to request to indicate if the process is on a Citrix server.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.IsCitrixSessionResponse.1")]
	public class IsCitrixSessionResponseMessage1
	{
		private IsCitrixSessionResponseMessage1() { }

		/// <summary>Is the process on a Citrix server.</summary>
		[MessageField("IsCitrixSession", 0)]
		public bool IsCitrixSession { get; private set; }

		/// <summary>Prepares to build a new instance of IsCitrixSessionResponseMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by IsCitrixSessionResponseMessage1.NewBuilder() for building new
		/// instances of IsCitrixSessionResponseMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private bool _isCitrixSession;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
			}

			/// <summary>Constructs an instance of IsCitrixSessionResponseMessage1.</summary>
			public IsCitrixSessionResponseMessage1 Build()
			{
				var message = new IsCitrixSessionResponseMessage1();
				message.IsCitrixSession = _isCitrixSession;
				return message;
			}

			/// <summary>Is the process on a Citrix server.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetIsCitrixSession(bool value)
			{ _isCitrixSession = value; return this; }
		}

	}
}
