using BrariVan.Synapse.Client;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Information describing the response to an application-launch request.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.ApplicationLaunchResponse.2")]
	public class ApplicationLaunchResponseMessage2
	{
		private ApplicationLaunchResponseMessage2() { }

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

		/// <summary>Environment variables, in addition to the current environment
		/// variables, used to define the application execution environment.</summary>
		[MessageField("EnvironmentVariables", 2)]
		public IEnumerable<ApplicationEnvironmentVariableMessage1> EnvironmentVariables { get; private set; }

		/// <summary>Prepares to build a new instance of ApplicationLaunchResponseMessage2.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by ApplicationLaunchResponseMessage2.NewBuilder() for building new
		/// instances of ApplicationLaunchResponseMessage2.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _applicationInstanceId;
			private bool _isNewInstanceLaunched;
			private IEnumerable<ApplicationEnvironmentVariableMessage1> _environmentVariables;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_isNewInstanceLaunched = true;
				_environmentVariables = new ApplicationEnvironmentVariableMessage1[0];
			}

			/// <summary>Constructs an instance of ApplicationLaunchResponseMessage2.</summary>
			public ApplicationLaunchResponseMessage2 Build()
			{
				var message = new ApplicationLaunchResponseMessage2();
				message.ApplicationInstanceId = _applicationInstanceId;
				message.IsNewInstanceLaunched = _isNewInstanceLaunched;
				message.EnvironmentVariables = _environmentVariables;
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

			/// <summary>Environment variables, in addition to the current environment
			/// variables, used to define the application execution environment.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetEnvironmentVariables(IEnumerable<ApplicationEnvironmentVariableMessage1> value)
			{ _environmentVariables = value; return this; }
		}

	}
}
