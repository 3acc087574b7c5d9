using System.CodeDom.Compiler;
using System.Collections.Generic;
using BrariVan.Synapse.Client;
namespace BrariVan.Toolbar.Opus
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[Message("BrariVan.Toolbar.Opus.Intent.1")]
	internal class IntentMessage1
	{
		[MessageField("Parameters", 0)]
		public IEnumerable<IntentParameterMessage1> Parameters
		{
			get;
			private set;
		}
		private IntentMessage1()
		{
		}
		public static IntentMessage1.Builder NewBuilder()
		{
			return new IntentMessage1.Builder();
		}
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
			private IEnumerable<IntentParameterMessage1> _parameters;
			public Builder()
			{
				this._parameters = new IntentParameterMessage1[0];
			}
			public IntentMessage1 Build()
			{
				return new IntentMessage1
				{
					Parameters = this._parameters
				};
			}
			public IntentMessage1.Builder SetParameters(IEnumerable<IntentParameterMessage1> value)
			{
				this._parameters = value;
				return this;
			}
		}
	}
}
