using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Information describing the response to an application-launch request.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.ApplicationLaunchResponse.1")]
	public class ApplicationLaunchResponseMessage1
	{
		private ApplicationLaunchResponseMessage1() { }

		/// <summary>Optional application instance identifier uniquely identifying a single instance
		/// of an application.  Following an initial launch, a subsequent request
		/// to launch a second instance with the same application key will return an identifier equal
		/// to the first instance's identifier.</summary>
		[MessageField("ApplicationInstanceId", 0)]
		public string ApplicationInstanceId { get; private set; }

		/// <summary>Indicates whether the request concludes in the creation of a new application
		/// instance (`true`) or in matching a a message with an existing instance.</summary>
		[MessageField("IsNewInstanceLaunched", 1)]
		public bool IsNewInstanceLaunched { get; private set; }

		/// <summary>Prepares to build a new instance of ApplicationLaunchResponseMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by ApplicationLaunchResponseMessage1.NewBuilder() for building new
		/// instances of ApplicationLaunchResponseMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _applicationInstanceId;
			private bool _isNewInstanceLaunched;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_isNewInstanceLaunched = true;
			}

			/// <summary>Constructs an instance of ApplicationLaunchResponseMessage1.</summary>
			public ApplicationLaunchResponseMessage1 Build()
			{
				var message = new ApplicationLaunchResponseMessage1();
				message.ApplicationInstanceId = _applicationInstanceId;
				message.IsNewInstanceLaunched = _isNewInstanceLaunched;
				return message;
			}

			/// <summary>Optional application instance identifier uniquely identifying a single instance
			/// of an application.  Following an initial launch, a subsequent request
			/// to launch a second instance with the same application key will return an identifier equal
			/// to the first instance's identifier.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplicationInstanceId(string value)
			{ _applicationInstanceId = value; return this; }

			/// <summary>Indicates whether the request concludes in the creation of a new application
			/// instance (`true`) or in matching a a message with an existing instance.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetIsNewInstanceLaunched(bool value)
			{ _isNewInstanceLaunched = value; return this; }
		}

	}
}
