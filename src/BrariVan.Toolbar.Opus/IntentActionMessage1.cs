/*
 * Immutable message holding an application name, an action name and a description. The private
 * constructor and private setters leave the nested Builder as the only way to fill it: call
 * NewBuilder, chain the setters, then call Build.
 */
namespace BrariVan.Toolbar.Opus
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[global::BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.Opus.IntentAction.1")]
	public class IntentActionMessage1 
	{
	
		IntentActionMessage1() {}

		/// <summary>
		/// The second argument of MessageFieldAttribute gives each field its index, here 0, 1 and
		/// 2.
		/// </summary>
		[global::BrariVan.Synapse.Client.MessageFieldAttribute("ApplicationFullName", 0)]
		public string ApplicationFullName { get; private set; }

		[global::BrariVan.Synapse.Client.MessageFieldAttribute("ActionFullName", 1)]
		public string ActionFullName { get; private set; }

		[global::BrariVan.Synapse.Client.MessageFieldAttribute("Description", 2)]
		public string Description { get; private set; }

		public static IntentActionMessage1.Builder NewBuilder()
		{
			return new IntentActionMessage1.Builder();
		}

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
		
			string _applicationFullName;
			string _actionFullName;
			string _description;

			public Builder() {}
		
			/// <summary>
			/// Each call yields a new message from the builder's current values, and any string not
			/// yet set stays null.
			/// </summary>
			public IntentActionMessage1 Build()
			{
				return new 
					IntentActionMessage1(){ApplicationFullName = _applicationFullName, ActionFullName = _actionFullName, Description = _description};
			}
		
			public IntentActionMessage1.Builder SetApplicationFullName(string value)
			{
				_applicationFullName = value;
				// Returning the builder is what lets the setters be chained.
				return this;
			}
		
			public IntentActionMessage1.Builder SetActionFullName(string value)
			{
				_actionFullName = value;
				return this;
			}
		
			public IntentActionMessage1.Builder SetDescription(string value)
			{
				_description = value;
				return this;
			}
		
		}
	}
}
