using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Response to request to indicate if the Citrix session is connected.
	/// </summary>
	[Message("BrariVan.Toolbar.IsCitrixSessionConnectedResponse.1")]
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	public class IsCitrixSessionConnectedResponseMessage1
	{
		private IsCitrixSessionConnectedResponseMessage1() { }

		/// <summary>Is the Citrix session connected.</summary>
		[MessageField("IsCitrixSessionConnected", 0)]
		public bool IsCitrixSessionConnected { get; private set; }

		/// <summary>Prepares to build a new instance of IsCitrixSessionConnectedResponseMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by IsCitrixSessionConnectedResponseMessage1.NewBuilder() for building new
		/// instances of IsCitrixSessionConnectedResponseMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private bool _isCitrixSessionConnected;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
			}

			/// <summary>Constructs an instance of IsCitrixSessionConnectedResponseMessage1.</summary>
			public IsCitrixSessionConnectedResponseMessage1 Build()
			{
				var message = new IsCitrixSessionConnectedResponseMessage1();
				message.IsCitrixSessionConnected = _isCitrixSessionConnected;
				return message;
			}

			/// <summary>Is the Citrix session connected.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetIsCitrixSessionConnected(bool value)
			{ _isCitrixSessionConnected = value; return this; }
		}

	}
}
