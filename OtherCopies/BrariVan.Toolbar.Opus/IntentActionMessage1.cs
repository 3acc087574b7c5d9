using System.CodeDom.Compiler;
using BrariVan.Synapse.Client;
namespace BrariVan.Toolbar.Opus
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[Message("BrariVan.Toolbar.Opus.IntentAction.1")]
	internal class IntentActionMessage1
	{
		[MessageField("ApplicationFullName", 0)]
		public string ApplicationFullName
		{
			get;
			private set;
		}
		[MessageField("ActionFullName", 1)]
		public string ActionFullName
		{
			get;
			private set;
		}
		[MessageField("Description", 2)]
		public string Description
		{
			get;
			private set;
		}
		private IntentActionMessage1()
		{
		}
		public static IntentActionMessage1.Builder NewBuilder()
		{
			return new IntentActionMessage1.Builder();
		}
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
			private string _applicationFullName;
			private string _actionFullName;
			private string _description;
			public Builder()
			{
			}
			public IntentActionMessage1 Build()
			{
				return new IntentActionMessage1
				{
					ApplicationFullName = this._applicationFullName,
					ActionFullName = this._actionFullName,
					Description = this._description
				};
			}
			public IntentActionMessage1.Builder SetApplicationFullName(string value)
			{
				this._applicationFullName = value;
				return this;
			}
			public IntentActionMessage1.Builder SetActionFullName(string value)
			{
				this._actionFullName = value;
				return this;
			}
			public IntentActionMessage1.Builder SetDescription(string value)
			{
				this._description = value;
				return this;
			}
		}
	}
}
