using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan
{
	/// <summary>
	/// A user-defined blob or binary object.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Blob.1")]
	public class BlobMessage1
	{
		private BlobMessage1() { }

		/// <summary>The data.</summary>
		[MessageField("Data", 0)]
		public byte[] Data { get; private set; }

		/// <summary>Prepares to build a new instance of BlobMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by BlobMessage1.NewBuilder() for building new
		/// instances of BlobMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private byte[] _data;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_data = new byte[0];
			}

			/// <summary>Constructs an instance of BlobMessage1.</summary>
			public BlobMessage1 Build()
			{
				var message = new BlobMessage1();
				message.Data = _data;
				return message;
			}

			/// <summary>The data.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetData(byte[] value)
			{ _data = value; return this; }
		}

	}
}
