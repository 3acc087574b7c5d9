using BrariVan.Synapse.Client;
using System.CodeDom.Compiler;

namespace BrariVan.ChatInteropService
{
	/// <summary>
	/// Encapsulates the user name.
	/// </summary>
	[Message("BrariVan.ChatInteropService.UserName.1")]
	[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
	public class UserNameMessage1
	{
		private UserNameMessage1() { }

		/// <summary>The user name.</summary>
		[MessageField("UserName", 0)]
		public string UserName { get; private set; }

		/// <summary>Prepares to build a new instance of UserNameMessage1.</summary>
		public static Builder NewBuilder() { return new Builder(); }

		/// <summary>Instances of this class are returned by UserNameMessage1.NewBuilder() for building new
		/// instances of UserNameMessage1.</summary>
		[GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
		public class Builder
		{
			private string _userName;

			/// <summary>Creates a new builder.</summary>
			public Builder()
			{
			}

			/// <summary>Constructs an instance of UserNameMessage1.</summary>
			public UserNameMessage1 Build()
			{
				var message = new UserNameMessage1();
				message.UserName = _userName;
				return message;
			}

			/// <summary>The user name.</summary>
			/// <param name="value">The item being set.</param>
			public Builder SetUserName(string value)
			{ _userName = value; return this; }
		}

	}
}
