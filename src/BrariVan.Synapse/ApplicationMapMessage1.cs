using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace BrariVan.Synapse
{
	/// <summary>
	/// A syn://Application.Map value.
	/// </summary>
	[Message("BrariVan.Synapse.ApplicationMap.1")]
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	public class ApplicationMapMessage1
	{
		private ApplicationMapMessage1() { }

		/// <summary>The application map described as a collection of items.</summary>
		[MessageField("Items", 0)]
		public IEnumerable<ApplicationMapItemMessage1> Items { get; private set; }

		/// <summary>Prepares to build a new instance of ApplicationMapMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by ApplicationMapMessage1.NewBuilder() for building new
		/// instances of ApplicationMapMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private IEnumerable<ApplicationMapItemMessage1> _items;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_items = new ApplicationMapItemMessage1[0];
			}

			/// <summary>Constructs an instance of ApplicationMapMessage1.</summary>
			public ApplicationMapMessage1 Build()
			{
				var message = new ApplicationMapMessage1();
				message.Items = _items;
				return message;
			}

			/// <summary>The application map described as a collection of items.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetItems(IEnumerable<ApplicationMapItemMessage1> value)
			{ _items = value; return this; }
		}

	}
}
