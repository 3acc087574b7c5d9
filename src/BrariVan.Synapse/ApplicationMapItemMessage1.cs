using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Synapse
{
	/// <summary>
	/// Subsidiary information used with the informational-extended-1.0.1 profile.
	/// </summary>
	[Message("BrariVan.Synapse.ApplicationMapItem.1")]
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	public class ApplicationMapItemMessage1
	{
		private ApplicationMapItemMessage1() { }

		/// <summary>The DWM synapse Component ID.</summary>
		[MessageField("SynapseComponentId", 0)]
		public string SynapseComponentId { get; private set; }

		/// <summary>The application key.</summary>
		[MessageField("ApplicationKey", 1)]
		public string ApplicationKey { get; private set; }

		/// <summary>Prepares to build a new instance of ApplicationMapItemMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by ApplicationMapItemMessage1.NewBuilder() for building new
		/// instances of ApplicationMapItemMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _synapseComponentId;
			private string _applicationKey;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_applicationKey = "";
			}

			/// <summary>Constructs an instance of ApplicationMapItemMessage1.</summary>
			public ApplicationMapItemMessage1 Build()
			{
				var message = new ApplicationMapItemMessage1();
				message.SynapseComponentId = _synapseComponentId;
				message.ApplicationKey = _applicationKey;
				return message;
			}

			/// <summary>The DWM synapse Component ID.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetSynapseComponentId(string value)
			{ _synapseComponentId = value; return this; }

			/// <summary>The application key.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplicationKey(string value)
			{ _applicationKey = value; return this; }
		}

	}
}
