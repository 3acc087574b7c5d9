using System;
using System.CodeDom.Compiler;
using BrariVan.Synapse.Client;
namespace BrariVan.Toolbar.Opus
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[Message("BrariVan.Toolbar.Opus.InvocationContext.1")]
	internal class InvocationContextMessage1
	{
		[MessageField("Action", 0)]
		public IntentActionMessage1 Action
		{
			get;
			private set;
		}
		[MessageField("Intent", 1)]
		public IntentMessage1 Intent
		{
			get;
			private set;
		}
		private InvocationContextMessage1()
		{
		}
		public static InvocationContextMessage1.Builder NewBuilder()
		{
			return new InvocationContextMessage1.Builder();
		}
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
			private IntentActionMessage1 _action;
			private IntentMessage1 _intent;
			public Builder()
			{
			}
			public InvocationContextMessage1 Build()
			{
				return new InvocationContextMessage1
				{
					Action = this._action,
					Intent = this._intent
				};
			}
			public InvocationContextMessage1.Builder SetAction(IntentActionMessage1 value)
			{
				this._action = value;
				return this;
			}
			public InvocationContextMessage1.Builder SetIntent(IntentMessage1 value)
			{
				this._intent = value;
				return this;
			}
		}
	}
}
