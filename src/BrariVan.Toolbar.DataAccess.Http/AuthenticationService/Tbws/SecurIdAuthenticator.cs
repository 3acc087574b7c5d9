/*
 * Defines the JSON body shared by the SecurID authenticators, and the first-step authenticator
 * that posts it to the identity provider's base path plus /securid. This first step sends the user
 * name and passcode from the credentials with a null state. The new-PIN and next-token
 * authenticators send the state they were built with.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.Authentication;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Tbws
{
    internal class SecurIdAuthenticationRequest
    {
        public SecurIdAuthenticationRequest(string userName, string passcode, string state)
        {
            UserName = userName;
            Passcode = passcode;
            State = state;
        }

        /// <summary>
        /// UserName is serialized as login and Passcode as password, so the wire names differ from
        /// the property names.
        /// </summary>
        [JsonProperty("login")]
        public string UserName { get; private set; }

        [JsonProperty("password")]
        public string Passcode { get; private set; }

        [JsonProperty("state")]
        public string State { get; private set; }
    }

    internal sealed class SecurIdAuthenticator : AuthenticatorBase
    {
        public override async Task<IGetResponse> Authenticate(NetworkCredential credentials,
            IHttpClientFacade httpClient,
            IdentityProviderType identityProvider,
            CancellationToken cancellationToken)
        {
            var authenticationRequest = new SecurIdAuthenticationRequest(credentials.UserName, credentials.Password, null);
            return await httpClient.PostAsJsonSecurely(new Uri(GetBaseUri(identityProvider) + "/securid", UriKind.Relative), authenticationRequest, cancellationToken);
        }
    }
}
