using System.CodeDom.Compiler;
using System.Collections.Generic;
using BrariVan.Synapse.Client;
namespace BrariVan.Toolbar.Opus
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[Message("BrariVan.Toolbar.Opus.IntentActions.1")]
	internal class IntentActionsMessage1
	{
		[MessageField("Actions", 0)]
		public IEnumerable<IntentActionMessage1> Actions
		{
			get;
			private set;
		}
		private IntentActionsMessage1()
		{
		}
		public static IntentActionsMessage1.Builder NewBuilder()
		{
			return new IntentActionsMessage1.Builder();
		}
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
			private IEnumerable<IntentActionMessage1> _actions;
			public Builder()
			{
				this._actions = new IntentActionMessage1[0];
			}
			public IntentActionsMessage1 Build()
			{
				return new IntentActionsMessage1
				{
					Actions = this._actions
				};
			}
			public IntentActionsMessage1.Builder SetActions(IEnumerable<IntentActionMessage1> value)
			{
				this._actions = value;
				return this;
			}
		}
	}
}
