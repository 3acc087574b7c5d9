/*
 * Builds a Digipass login request from the credentials and posts it as JSON to the identity
 * provider's base path with /vasco-digipass appended. The user name goes in the username field and
 * the password field carries the one-time code.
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
    internal class DigipassAuthenticationRequest
    {
        public DigipassAuthenticationRequest(string userName, string otp)
        {
            UserName = userName;
            Otp = otp;
        }

        /// <summary>
        /// JSON names are fixed by these attributes, so renaming the properties leaves the wire
        /// format unchanged.
        /// </summary>
        [JsonProperty("username")]
        public string UserName { get; private set; }

        [JsonProperty("otp")]
        public string Otp { get; private set; }
    }

    public sealed class DigipassAuthenticator : AuthenticatorBase
    {
        public override async Task<IGetResponse> Authenticate(NetworkCredential credentials,
            IHttpClientFacade httpClient, IdentityProviderType identityProvider, CancellationToken cancellationToken)
        {
            // credentials.Password is sent as the otp field, so the caller must place the token
            // code there.
            var authenticationRequest = new DigipassAuthenticationRequest(credentials.UserName, credentials.Password);
            return await httpClient.PostAsJsonSecurely(new Uri(GetBaseUri(identityProvider) + "/vasco-digipass", UriKind.Relative), authenticationRequest, cancellationToken);
        }
    }
}
