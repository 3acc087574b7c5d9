using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// The **required** data required to launch an application.
	/// </summary>
	[Message("BrariVan.Toolbar.ApplicationLaunchRequest.1")]
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	public class ApplicationLaunchRequestMessage1
	{
		private ApplicationLaunchRequestMessage1() { }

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

		/// <summary>Prepares to build a new instance of ApplicationLaunchRequestMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by ApplicationLaunchRequestMessage1.NewBuilder() for building new
		/// instances of ApplicationLaunchRequestMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _applicationKey;
			private string _applicationLocationName;
			private string _applicationParameters;
			private ApplicationLaunchMode1 _applicationLaunchMode;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_applicationLocationName = "";
				_applicationParameters = "";
			}

			/// <summary>Constructs an instance of ApplicationLaunchRequestMessage1.</summary>
			public ApplicationLaunchRequestMessage1 Build()
			{
				var message = new ApplicationLaunchRequestMessage1();
				message.ApplicationKey = _applicationKey;
				message.ApplicationLocationName = _applicationLocationName;
				message.ApplicationParameters = _applicationParameters;
				message.ApplicationLaunchMode = _applicationLaunchMode;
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
		}

	}
}
