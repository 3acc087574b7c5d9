using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Response to the inquity of all registered intents metadata.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.GetIntentsMetadataResponse.1")]
	public class GetIntentsMetadataResponseMessage1
	{
		private GetIntentsMetadataResponseMessage1() { }

		/// <summary>The registered intents metadata.</summary>
		[MessageField("Applications", 0)]
		public IEnumerable<IntentsMetadataMessage1> Applications { get; private set; }

		/// <summary>Prepares to build a new instance of GetIntentsMetadataResponseMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by GetIntentsMetadataResponseMessage1.NewBuilder() for building new
		/// instances of GetIntentsMetadataResponseMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private IEnumerable<IntentsMetadataMessage1> _applications;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_applications = new IntentsMetadataMessage1[0];
			}

			/// <summary>Constructs an instance of GetIntentsMetadataResponseMessage1.</summary>
			public GetIntentsMetadataResponseMessage1 Build()
			{
				var message = new GetIntentsMetadataResponseMessage1();
				message.Applications = _applications;
				return message;
			}

			/// <summary>The registered intents metadata.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplications(IEnumerable<IntentsMetadataMessage1> value)
			{ _applications = value; return this; }
		}

	}
}
