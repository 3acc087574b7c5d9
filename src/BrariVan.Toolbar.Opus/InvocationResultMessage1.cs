/*
 * Result message of Invoke1, carrying a single IsSuccess flag and built, like the other messages,
 * through NewBuilder, the setter and Build.
 */
namespace BrariVan.Toolbar.Opus
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[global::BrariVan.Synapse.Client.MessageAttribute("BrariVan.Toolbar.Opus.InvocationResult.1")]
	public class InvocationResultMessage1 
	{
	
		InvocationResultMessage1() {}

		[global::BrariVan.Synapse.Client.MessageFieldAttribute("IsSuccess", 0)]
		public bool IsSuccess { get; private set; }

		public static InvocationResultMessage1.Builder NewBuilder()
		{
			return new InvocationResultMessage1.Builder();
		}

		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
		
			/// <summary>
			/// A bool field starts false, so Build without SetIsSuccess reports failure, and Build
			/// can be called again for more results from the same builder.
			/// </summary>
			bool _isSuccess;

			public Builder() {}
		
			public InvocationResultMessage1 Build()
			{
				return new 
					InvocationResultMessage1(){IsSuccess = _isSuccess};
			}
		
			public InvocationResultMessage1.Builder SetIsSuccess(bool value)
			{
				_isSuccess = value;
				return this;
			}
		
		}
	}
}
