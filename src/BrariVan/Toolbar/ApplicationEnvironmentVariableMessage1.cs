using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Describes an environment variable.
	/// </summary>
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	[Message("BrariVan.Toolbar.ApplicationEnvironmentVariable.1")]
	public class ApplicationEnvironmentVariableMessage1
	{
		private ApplicationEnvironmentVariableMessage1() { }

		/// <summary>The name of the environment variable.</summary>
		[MessageField("Name", 0)]
		public string Name { get; private set; }

		/// <summary>The value of the environment variable.</summary>
		[MessageField("Value", 1)]
		public string Value { get; private set; }

		/// <summary>Prepares to build a new instance of ApplicationEnvironmentVariableMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by ApplicationEnvironmentVariableMessage1.NewBuilder() for building new
		/// instances of ApplicationEnvironmentVariableMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _name;
			private string _value;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
			}

			/// <summary>Constructs an instance of ApplicationEnvironmentVariableMessage1.</summary>
			public ApplicationEnvironmentVariableMessage1 Build()
			{
				var message = new ApplicationEnvironmentVariableMessage1();
				message.Name = _name;
				message.Value = _value;
				return message;
			}

			/// <summary>The name of the environment variable.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetName(string value)
			{ _name = value; return this; }

			/// <summary>The value of the environment variable.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetValue(string value)
			{ _value = value; return this; }
		}

	}
}
