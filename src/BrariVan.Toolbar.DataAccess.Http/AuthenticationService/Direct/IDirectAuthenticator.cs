/*
 * Contract for turning a NetworkCredential into an assertion string through a supplied
 * IWebSsoSamlService.
 */
using System.Net;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    internal interface IDirectAuthenticator
    {
        string Authenticate(NetworkCredential credential, IWebSsoSamlService webSsoSamlService);
    }
}
