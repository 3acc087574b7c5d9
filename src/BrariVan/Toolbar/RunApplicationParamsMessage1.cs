using BrariVan.Synapse.Client;
using System;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Encapsulates the run application parameters.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.RunApplicationParams.1")]
	public class RunApplicationParamsMessage1
	{
		private RunApplicationParamsMessage1() { }

		/// <summary>The application identifier.</summary>
		[MessageField("ApplicationId", 0)]
		public string ApplicationId { get; private set; }

		/// <summary>Prepares to build a new instance of RunApplicationParamsMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by RunApplicationParamsMessage1.NewBuilder() for building new
		/// instances of RunApplicationParamsMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _applicationId;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
				_applicationId = "Any";
			}

			/// <summary>Constructs an instance of RunApplicationParamsMessage1.</summary>
			public RunApplicationParamsMessage1 Build()
			{
				var message = new RunApplicationParamsMessage1();
				message.ApplicationId = _applicationId;
				return message;
			}

			/// <summary>The application identifier.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetApplicationId(string value)
			{ _applicationId = value; return this; }
		}

	}
}
