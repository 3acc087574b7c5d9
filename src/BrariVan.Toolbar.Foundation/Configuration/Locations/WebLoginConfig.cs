/*
 * Derives the login addresses from a single sign-on base and one or more server bases, and lists
 * the login server origins with the primary first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Configuration.Locations
{
    internal class WebLoginConfig : IWebLoginConfig
    {
        public WebLoginConfig(string webSsoUri, string serverUri, params string[] alternativeServerUris)
        {
            // Built by plain string concatenation, so serverUri must end in a slash: a base ending
            // in /sso/ gives /sso/login/.
            WebSsoLoginUri = new Uri(serverUri + LoginSuffix);
            WebSsoUri = new Uri(webSsoUri);
            AlternativeLogins = alternativeServerUris.Select(uri => new Uri(uri + LoginSuffix)).ToArray();

            // These resolve relative to webSsoUri by URI rules, so if its path does not end in a
            // slash, its last segment is replaced rather than kept.
            AzureMfaLoginUri = new Uri(new Uri(webSsoUri), AzureLoginSuffix);
            BotLoginUri = new Uri(new Uri(webSsoUri), BotLoginSuffix);
        }

        private const string LoginSuffix = "login/";
        private const string AzureLoginSuffix = "websso/sso_azure_saml_Logon.sso";
        private const string BotLoginSuffix = "websso/botslogin/sso_BotsLogin.jsp";

        public Uri WebSsoLoginUri { get; }
        public Uri AzureMfaLoginUri { get; }
        public Uri BotLoginUri { get; }
        public Uri WebSsoUri { get; }
        public IEnumerable<Uri> AlternativeLogins { get; }

        public IEnumerable<Uri> GetAllLoginServers()
        {
            // Each address is cut to scheme, host and port; the query is deferred and builds new
            // Uri objects on each enumeration.
            return new[] {WebSsoLoginUri}.Concat(AlternativeLogins).Select(uri => new Uri(uri.GetLeftPart(UriPartial.Authority)));
        }


    }
}
