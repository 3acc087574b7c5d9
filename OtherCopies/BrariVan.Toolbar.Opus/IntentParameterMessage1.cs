using System.CodeDom.Compiler;
using System.Collections.Generic;
using BrariVan.Synapse.Client;
namespace BrariVan.Toolbar.Opus
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[Message("BrariVan.Toolbar.Opus.IntentParameter.1")]
	internal class IntentParameterMessage1
	{
		[MessageField("Key", 0)]
		public string Key
		{
			get;
			private set;
		}
		[MessageField("Values", 1)]
		public IEnumerable<string> Values
		{
			get;
			private set;
		}
		private IntentParameterMessage1()
		{
		}
		public static IntentParameterMessage1.Builder NewBuilder()
		{
			return new IntentParameterMessage1.Builder();
		}
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
			private string _key;
			private IEnumerable<string> _values;
			public Builder()
			{
				this._values = new string[0];
			}
			public IntentParameterMessage1 Build()
			{
				return new IntentParameterMessage1
				{
					Key = this._key,
					Values = this._values
				};
			}
			public IntentParameterMessage1.Builder SetKey(string value)
			{
				this._key = value;
				return this;
			}
			public IntentParameterMessage1.Builder SetValues(IEnumerable<string> value)
			{
				this._values = value;
				return this;
			}
		}
	}
}
