using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// The intents metadata.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.IntentsMetadata.1")]
	public class IntentsMetadataMessage1
	{
		private IntentsMetadataMessage1() { }

		/// <summary>The name of the file that the metadataXml is defined within.</summary>
		[MessageField("Name", 0)]
		public string Name { get; private set; }

		/// <summary>The metadata xml (datatype="xsd:string").</summary>
		[MessageField("MetadataXml", 1)]
		public string MetadataXml { get; private set; }

		/// <summary>Prepares to build a new instance of IntentsMetadataMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by IntentsMetadataMessage1.NewBuilder() for building new
		/// instances of IntentsMetadataMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _name;
			private string _metadataXml;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_name = "";
				_metadataXml = "";
			}

			/// <summary>Constructs an instance of IntentsMetadataMessage1.</summary>
			public IntentsMetadataMessage1 Build()
			{
				var message = new IntentsMetadataMessage1();
				message.Name = _name;
				message.MetadataXml = _metadataXml;
				return message;
			}

			/// <summary>The name of the file that the metadataXml is defined within.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetName(string value)
			{ _name = value; return this; }

			/// <summary>The metadata xml (datatype="xsd:string").</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetMetadataXml(string value)
			{ _metadataXml = value; return this; }
		}

	}
}
