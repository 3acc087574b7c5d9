using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Response to the request for the list of available applications.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.GetAvailableApplicationsResponse.1")]
	public class GetAvailableApplicationsResponseMessage1
	{
		private GetAvailableApplicationsResponseMessage1() { }

		/// <summary>The available applications.</summary>
		[MessageField("Applications", 0)]
		public IEnumerable<string> Applications { get; private set; }

		/// <summary>Prepares to build a new instance of GetAvailableApplicationsResponseMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by GetAvailableApplicationsResponseMessage1.NewBuilder() for building new
		/// instances of GetAvailableApplicationsResponseMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private IEnumerable<string> _applications;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_applications = new string[0];
			}

			/// <summary>Constructs an instance of GetAvailableApplicationsResponseMessage1.</summary>
			public GetAvailableApplicationsResponseMessage1 Build()
			{
				var message = new GetAvailableApplicationsResponseMessage1();
				message.Applications = _applications;
				return message;
			}

			/// <summary>The available applications.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplications(IEnumerable<string> value)
			{ _applications = value; return this; }
		}

	}
}
