/*
 * Message carrying a sequence of IntentActionMessage1 entries; it can only be filled through its
 * nested Builder.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Opus
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[global::BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.Opus.IntentActions.1")]
	public class IntentActionsMessage1 
	{
	
		IntentActionsMessage1() {}

		[global::BrariVan.Synapse.Client.MessageFieldAttribute("Actions", 0)]
		public IEnumerable<IntentActionMessage1> Actions { get; private set; }

		public static IntentActionsMessage1.Builder NewBuilder()
		{
			return new IntentActionsMessage1.Builder();
		}

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
		
			IEnumerable<IntentActionMessage1> _actions;

			public Builder()
			{
				// Starting from an empty array means Build without SetActions gives an empty
				// Actions, not null.
				_actions = new IntentActionMessage1[0];
			}
		
			public IntentActionsMessage1 Build()
			{
				return new 
					IntentActionsMessage1(){Actions = _actions};
			}
		
			public IntentActionsMessage1.Builder SetActions(IEnumerable<IntentActionMessage1> value)
			{
				// The reference is stored as given, not copied, so later changes to a passed list
				// show in built messages, and null stays null.
				_actions = value;
				return this;
			}
		
		}
	}
}
