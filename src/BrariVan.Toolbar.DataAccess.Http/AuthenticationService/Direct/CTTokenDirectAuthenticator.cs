/*
 * Direct login by CT token instead of password: the token given at construction is the only value
 * sent to AuthenticateCookie, and the credential argument is not read.
 */
using System.Net;
using System.Web;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.Infrastructure;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    internal class CtTokenDirectAuthenticator : IDirectAuthenticator
    {
        private static readonly ILog Log = LogManager.GetLogger<CtTokenDirectAuthenticator>();

        private readonly string _ctToken;

        public CtTokenDirectAuthenticator(string ctToken)
        {
            // Decoded once here, so a URL-encoded token such as "a%3Db" is sent as "a=b";
            // UrlDecode also turns '+' into a space.
            _ctToken = HttpUtility.UrlDecode(ctToken);
        }

        public string Authenticate(NetworkCredential credential, IWebSsoSamlService webSsoSamlService)
        {
            Log.InfoFormat("Sending request: AuthenticateCookie(***)");            
            var response = webSsoSamlService.AuthenticateCookie(_ctToken);
            return response.Assertion;
        }
    }
}
