/*
 * Message pairing one Key with any number of string Values; it can only be filled through the
 * nested Builder.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Opus
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[global::BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.Opus.IntentParameter.1")]
	public class IntentParameterMessage1 
	{
	
		IntentParameterMessage1() {}

		[global::BrariVan.Synapse.Client.MessageFieldAttribute("Key", 0)]
		public string Key { get; private set; }

		[global::BrariVan.Synapse.Client.MessageFieldAttribute("Values", 1)]
		public IEnumerable<string> Values { get; private set; }

		public static IntentParameterMessage1.Builder NewBuilder()
		{
			return new IntentParameterMessage1.Builder();
		}

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
		
			string _key;
			IEnumerable<string> _values;

			public Builder()
			{
				// Values start as an empty array while the key starts null, so a bare Build gives
				// Key null and Values empty.
				_values = new string[0];
			}
		
			public IntentParameterMessage1 Build()
			{
				return new 
					IntentParameterMessage1(){Key = _key, Values = _values};
			}
		
			public IntentParameterMessage1.Builder SetKey(string value)
			{
				_key = value;
				return this;
			}
		
			public IntentParameterMessage1.Builder SetValues(IEnumerable<string> value)
			{
				// Stores the caller's enumerable itself, so a lazy sequence is evaluated again
				// each time a reader walks Values.
				_values = value;
				return this;
			}
		
		}
	}
}
