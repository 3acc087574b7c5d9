using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Response to a request for the running state of an application.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.IsApplicationRunningResponse.1")]
	public class IsApplicationRunningResponseMessage1
	{
		private IsApplicationRunningResponseMessage1() { }

		/// <summary>This field indicates if the application is running.</summary>
		[MessageField("IsApplicationRunning", 0)]
		public bool IsApplicationRunning { get; private set; }

		/// <summary>Prepares to build a new instance of IsApplicationRunningResponseMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by IsApplicationRunningResponseMessage1.NewBuilder() for building new
		/// instances of IsApplicationRunningResponseMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private bool _isApplicationRunning;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
			}

			/// <summary>Constructs an instance of IsApplicationRunningResponseMessage1.</summary>
			public IsApplicationRunningResponseMessage1 Build()
			{
				var message = new IsApplicationRunningResponseMessage1();
				message.IsApplicationRunning = _isApplicationRunning;
				return message;
			}

			/// <summary>This field indicates if the application is running.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetIsApplicationRunning(bool value)
			{ _isApplicationRunning = value; return this; }
		}

	}
}
