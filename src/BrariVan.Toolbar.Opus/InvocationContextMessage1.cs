/*
 * Message bundling an IntentActionMessage1 with an IntentMessage1, the argument type that Invoke1
 * on IService1ActionHost takes.
 */
using System;

namespace BrariVan.Toolbar.Opus
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[global::BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.Opus.InvocationContext.1")]
	public class InvocationContextMessage1 
	{
	
		InvocationContextMessage1() {}

		[global::BrariVan.Synapse.Client.MessageFieldAttribute("Action", 0)]
		public IntentActionMessage1 Action { get; private set; }

		[global::BrariVan.Synapse.Client.MessageFieldAttribute("Intent", 1)]
		public IntentMessage1 Intent { get; private set; }

		public static InvocationContextMessage1.Builder NewBuilder()
		{
			return new InvocationContextMessage1.Builder();
		}

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
		
			IntentActionMessage1 _action;
			IntentMessage1 _intent;

			/// <summary>
			/// No defaults are set, so Action and Intent are null in any message built before their
			/// setters run.
			/// </summary>
			public Builder() {}
		
			public InvocationContextMessage1 Build()
			{
				// Both parts are stored by reference, so one action or intent object can be shared
				// by several built contexts.
				return new 
					InvocationContextMessage1(){Action = _action, Intent = _intent};
			}
		
			public InvocationContextMessage1.Builder SetAction(IntentActionMessage1 value)
			{
				_action = value;
				return this;
			}
		
			public InvocationContextMessage1.Builder SetIntent(IntentMessage1 value)
			{
				_intent = value;
				return this;
			}
		
		}
	}
}
