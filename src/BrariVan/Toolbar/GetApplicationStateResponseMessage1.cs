using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Response to a request for the availability of an application.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.GetApplicationStateResponse.1")]
	public class GetApplicationStateResponseMessage1
	{
		private GetApplicationStateResponseMessage1() { }

		/// <summary>This field indicates if the application is available.</summary>
		[MessageField("IsApplicationAvailable", 0)]
		public bool IsApplicationAvailable { get; private set; }

		/// <summary>Prepares to build a new instance of GetApplicationStateResponseMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by GetApplicationStateResponseMessage1.NewBuilder() for building new
		/// instances of GetApplicationStateResponseMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private bool _isApplicationAvailable;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
			}

			/// <summary>Constructs an instance of GetApplicationStateResponseMessage1.</summary>
			public GetApplicationStateResponseMessage1 Build()
			{
				var message = new GetApplicationStateResponseMessage1();
				message.IsApplicationAvailable = _isApplicationAvailable;
				return message;
			}

			/// <summary>This field indicates if the application is available.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetIsApplicationAvailable(bool value)
			{ _isApplicationAvailable = value; return this; }
		}

	}
}
