/*
 * Posts a one-time password login as JSON with login and otp fields to the identity provider's
 * base path plus /otp. The user name and the code both come from the credentials.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Authentication;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal class NORTENOAuthenticationRequest
    {
        public NORTENOAuthenticationRequest(string login, string otp)
        {
            Login = login;
            Otp = otp;
        }

        [JsonProperty("login")]
        public string Login { get; private set; }

        [JsonProperty("otp")]
        public string Otp { get; private set; }
    }

    public class NORTENOAuthenticator : AuthenticatorBase
    {
        public override async Task<IGetResponse> Authenticate(NetworkCredential credentials,
            IHttpClientFacade httpClient, IdentityProviderType identityProvider, CancellationToken cancellationToken)
        {
            // The password field of the credentials is sent as otp, so it must hold the one-time
            // code rather than a static password.
            var authenticationRequest = new NORTENOAuthenticationRequest(credentials.UserName, credentials.Password);
            return await httpClient.PostAsJsonSecurely(new Uri(GetBaseUri(identityProvider) + "/otp", UriKind.Relative), authenticationRequest, cancellationToken);
        }
    }
}
