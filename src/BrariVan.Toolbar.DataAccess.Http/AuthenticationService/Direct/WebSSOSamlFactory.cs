/*
 * Builds a WCF client for the Web SSO SAML service, sending a username and password over HTTPS.
 * The custom binding stacks security, then SOAP 1.1 UTF-8 text encoding, then the HTTPS transport,
 * and WCF needs the transport element last. The endpoint URL and credentials come from the current
 * environment config at the time of the call, and each call to Create returns a new client.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.WebSSOService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.AuthenticationService.Direct
{
    internal interface IWebSSOSamlFactory
    {
        WebSSOSaml Create();
    }

    internal class WebSSOSamlFactory : IWebSSOSamlFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<WebSSOSamlFactory>();
        private readonly IToolbarContext _toolbarContext;

        public WebSSOSamlFactory(IToolbarContext toolbarContext)
        {
            _toolbarContext = toolbarContext;
        }

        public WebSSOSaml Create()
        {
            var binding = new CustomBinding();
            // Username token over transport: the credentials go in the SOAP security header while
            // HTTPS protects the channel.
            var security = SecurityBindingElement.CreateUserNameOverTransportBindingElement();
            // The security header is sent without a timestamp element.
            security.IncludeTimestamp = false;
            binding.Elements.Add(security);
            binding.Elements.Add(new TextMessageEncodingBindingElement(MessageVersion.Soap11, System.Text.Encoding.UTF8));
            // Streamed transfer mode does not buffer whole messages in memory.
            binding.Elements.Add(new HttpsTransportBindingElement { TransferMode = TransferMode.Streamed });
            var config = _toolbarContext.Location.Environment.WebSsoSamlServiceConfig;
            var webSsoSamlServiceUrl = new EndpointAddress(config.Url);
            Log.InfoFormat("Creating WebSSO-saml service client to '{0}'", webSsoSamlServiceUrl);
            var client = new WebSSOSamlClient(binding, webSsoSamlServiceUrl);
            // UserName and Password come from the same environment config as the URL, so the
            // endpoint and its credentials always match.
            client.ClientCredentials.UserName.UserName = config.UserName;
            client.ClientCredentials.UserName.Password = config.Key;
            return client;
        }
    }
}
