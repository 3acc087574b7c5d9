using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// The **required** data required to launch an application.
	/// </summary>
	[Message("BrariVan.Toolbar.ApplicationLaunchRequest.2")]
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	public class ApplicationLaunchRequestMessage2
	{
		private ApplicationLaunchRequestMessage2() { }

		/// <summary>The application identifier the key.</summary>
		[MessageField("ApplicationKey", 0)]
		public string ApplicationKey { get; private set; }

		/// <summary>The application location name.  The application location name is either the
		/// process name, selector name, window title, window class name, or a description.</summary>
		[MessageField("ApplicationLocationName", 1)]
		public string ApplicationLocationName { get; private set; }

		/// <summary>The application parameters.</summary>
		[MessageField("ApplicationParameters", 2)]
		public string ApplicationParameters { get; private set; }

		/// <summary>The mode used to start an application
		/// If set to `Any` launches an application only if not already running;  otherwise it is
		/// launched regardless of whether it is already running.</summary>
		[MessageField("ApplicationLaunchMode", 3)]
		public ApplicationLaunchMode1 ApplicationLaunchMode { get; private set; }

		/// <summary>Optional environment variables, in addition to the current environment
		/// variables), to use to define the application execution environment; may be `null`.</summary>
		[MessageField("EnvironmentVariables", 4)]
		public IEnumerable<ApplicationEnvironmentVariableMessage1> EnvironmentVariables { get; private set; }

		/// <summary>Prepares to build a new instance of ApplicationLaunchRequestMessage2.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by ApplicationLaunchRequestMessage2.NewBuilder() for building new
		/// instances of ApplicationLaunchRequestMessage2.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _applicationKey;
			private string _applicationLocationName;
			private string _applicationParameters;
			private ApplicationLaunchMode1 _applicationLaunchMode;
			private IEnumerable<ApplicationEnvironmentVariableMessage1> _environmentVariables;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_applicationLocationName = "";
				_applicationParameters = "";
				_environmentVariables = new ApplicationEnvironmentVariableMessage1[0];
			}

			/// <summary>Constructs an instance of ApplicationLaunchRequestMessage2.</summary>
			public ApplicationLaunchRequestMessage2 Build()
			{
				var message = new ApplicationLaunchRequestMessage2();
				message.ApplicationKey = _applicationKey;
				message.ApplicationLocationName = _applicationLocationName;
				message.ApplicationParameters = _applicationParameters;
				message.ApplicationLaunchMode = _applicationLaunchMode;
				message.EnvironmentVariables = _environmentVariables;
				return message;
			}

			/// <summary>The application identifier the key.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplicationKey(string value)
			{ _applicationKey = value; return this; }

			/// <summary>The application location name.  The application location name is either the
			/// process name, selector name, window title, window class name, or a description.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplicationLocationName(string value)
			{ _applicationLocationName = value; return this; }

			/// <summary>The application parameters.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplicationParameters(string value)
			{ _applicationParameters = value; return this; }

			/// <summary>The mode used to start an application
			/// If set to `Any` launches an application only if not already running;  otherwise it is
			/// launched regardless of whether it is already running.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplicationLaunchMode(ApplicationLaunchMode1 value)
			{ _applicationLaunchMode = value; return this; }

			/// <summary>Optional environment variables, in addition to the current environment
			/// variables), to use to define the application execution environment; may be `null`.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetEnvironmentVariables(IEnumerable<ApplicationEnvironmentVariableMessage1> value)
			{ _environmentVariables = value; return this; }
		}

	}
}
