/*
 * Immutable user credentials: the user name and an optional identity provider are set once in the
 * constructor. No password or secret is held.
 */
using BrariVan.Toolbar.Foundation.Authentication;

namespace BrariVan.Toolbar.Lite.Model.Configuration
{
	internal class CommandLineUserCredentials : IUserCredentials
	{
		public string UserName { get;  }
		public IdentityProviderType? IdentityProvider { get;  }

		public CommandLineUserCredentials(string userName, IdentityProviderType? identityProvider)
		{
			UserName = userName;
			IdentityProvider = identityProvider;
		}
	}
}
