using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// The request details required to obtain information whether the application is running.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.IsApplicationRunningRequest.1")]
	public class IsApplicationRunningRequestMessage1
	{
		private IsApplicationRunningRequestMessage1() { }

		/// <summary>The application key.</summary>
		[MessageField("ApplicationKey", 0)]
		public string ApplicationKey { get; private set; }

		/// <summary>An optional application instance identifier.</summary>
		[MessageField("ApplicationInstanceId", 1)]
		public string ApplicationInstanceId { get; private set; }

		/// <summary>Prepares to build a new instance of IsApplicationRunningRequestMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by IsApplicationRunningRequestMessage1.NewBuilder() for building new
		/// instances of IsApplicationRunningRequestMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _applicationKey;
			private string _applicationInstanceId;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_applicationInstanceId = "";
			}

			/// <summary>Constructs an instance of IsApplicationRunningRequestMessage1.</summary>
			public IsApplicationRunningRequestMessage1 Build()
			{
				var message = new IsApplicationRunningRequestMessage1();
				message.ApplicationKey = _applicationKey;
				message.ApplicationInstanceId = _applicationInstanceId;
				return message;
			}

			/// <summary>The application key.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplicationKey(string value)
			{ _applicationKey = value; return this; }

			/// <summary>An optional application instance identifier.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplicationInstanceId(string value)
			{ _applicationInstanceId = value; return this; }
		}

	}
}
