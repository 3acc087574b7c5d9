/*
 * Message carrying a sequence of IntentParameterMessage1 entries and the argument type of Query1;
 * it can only be filled through its nested Builder.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Opus
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[global::BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.Opus.Intent.1")]
	public class IntentMessage1 
	{
	
		IntentMessage1() {}

		[global::BrariVan.Synapse.Client.MessageFieldAttribute("Parameters", 0)]
		public IEnumerable<IntentParameterMessage1> Parameters { get; private set; }

		public static IntentMessage1.Builder NewBuilder()
		{
			return new IntentMessage1.Builder();
		}

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
		
			IEnumerable<IntentParameterMessage1> _parameters;

			public Builder()
			{
				// With an empty array as the default, a bare Build gives empty Parameters rather
				// than null.
				_parameters = new IntentParameterMessage1[0];
			}
		
			public IntentMessage1 Build()
			{
				return new 
					IntentMessage1(){Parameters = _parameters};
			}
		
			public IntentMessage1.Builder SetParameters(IEnumerable<IntentParameterMessage1> value)
			{
				// The caller's enumerable is kept as is, so built messages share it, and passing
				// null leaves Parameters null.
				_parameters = value;
				return this;
			}
		
		}
	}
}
