/*
 * Builds an authenticator from a login workflow and auth settings.
 */
namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public interface IAuthenticatorFactory
    {
        IAuthenticator Create(ILoginWorkflow loginWorkflow, AuthSettings authSettings);
    }
}
