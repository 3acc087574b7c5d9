/*
 * Mutable holder for the data of a basic-authentication attempt: SecureId state, login location,
 * credentials, fallback flag and cancellation token, with no behaviour.
 */
using System.Net;
using System.Threading;
using BrariVan.Toolbar.DataAccess.AuthenticationService;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public class BasicAuthenticationState
    {
        public string SecureIdState { get; set; }
        public LoginLocation Location { get; set; }
        public NetworkCredential Credentials { get; set; }
        public bool UseFallbackAuthentication { get; set; }
        public CancellationToken CancellationToken { get; set; }
    }
}
