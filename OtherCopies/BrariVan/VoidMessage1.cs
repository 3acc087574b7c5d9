using BrariVan.Synapse.Client;
using System;
using System.CodeDom.Compiler;

namespace BrariVan
{
	/// <summary>
	/// The void message has no data and may be used to initiate or complete an asynchronous action.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Void.1")]
	public class VoidMessage1
	{
		/// <summary>An instance of the single instance of VoidMessage.</summary>
		public static readonly VoidMessage1 Instance = new VoidMessage1();
		private VoidMessage1() { }

		/// <summary>Prepares to build a new instance of VoidMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by VoidMessage1.NewBuilder() for building new
		/// instances of VoidMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
			}

			/// <summary>Constructs an instance of VoidMessage1.</summary>
			public VoidMessage1 Build()
			{
				var message = new VoidMessage1();
				return message;
			}
		}

	}
}
