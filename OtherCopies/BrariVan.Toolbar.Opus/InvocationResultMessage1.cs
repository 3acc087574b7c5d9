using System.CodeDom.Compiler;
using BrariVan.Synapse.Client;
namespace BrariVan.Toolbar.Opus
{
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
	[Message("BrariVan.Toolbar.Opus.InvocationResult.1")]
	internal class InvocationResultMessage1
	{
		[MessageField("IsSuccess", 0)]
		public bool IsSuccess
		{
			get;
			private set;
		}
		private InvocationResultMessage1()
		{
		}
		public static InvocationResultMessage1.Builder NewBuilder()
		{
			return new InvocationResultMessage1.Builder();
		}
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.3.0")]
		public class Builder
		{
			private bool _isSuccess;
			public Builder()
			{
			}
			public InvocationResultMessage1 Build()
			{
				return new InvocationResultMessage1
				{
					IsSuccess = this._isSuccess
				};
			}
			public InvocationResultMessage1.Builder SetIsSuccess(bool value)
			{
				this._isSuccess = value;
				return this;
			}
		}
	}
}
