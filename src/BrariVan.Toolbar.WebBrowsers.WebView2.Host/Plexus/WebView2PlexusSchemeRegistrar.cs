using System;
using System.IO;
using Microsoft.Web.WebView2.Core;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.WebBrowsers.Common;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Plexus
{
    internal sealed class WebView2PlexusSchemeRegistrar
    {
        private static readonly ILog Log = LogManager.GetLogger<WebView2PlexusSchemeRegistrar>();
        private readonly WebBrowserInteropSettings _interopSettings;
        private readonly BrowserApplicationDescriptor _descriptorProvider;
        private readonly WebView2PlexusResourceHandler _handler = new WebView2PlexusResourceHandler();

        public WebView2PlexusSchemeRegistrar(WebBrowserInteropSettings interopSettings, BrowserApplicationDescriptor descriptorProvider)
        {
            _interopSettings = interopSettings;
            _descriptorProvider = descriptorProvider;
        }

        /// <summary>
        /// A null core is skipped silently, so nothing is intercepted for it.
        /// </summary>
        public void Register(CoreWebView2 core)
        {
            if (core == null)
            {
                return;
            }

            core.AddWebResourceRequestedFilter("https://plexus.localhost/*", CoreWebView2WebResourceContext.All);
            core.WebResourceRequested += OnWebResourceRequested;
            Log.Info("WebView2 Plexus scheme filter registered.");
        }

        private async void OnWebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            try
            {
                Log.Info("OnWebResourceRequested " + e);
                // Only the suffix is compared, ignoring case. Any other URI is left without a
                // response set here.
                if (!e.Request.Uri.EndsWith("/details", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                var body = await _handler.TryBuildResponseAsync(_interopSettings, _descriptorProvider).ConfigureAwait(false);
                var core = sender as CoreWebView2;
                // Allowing any origin lets pages served from other hosts read the details.
                var headers = "Content-Type: application/json\r\n" +
                              "Access-Control-Allow-Origin: *\r\n";

                // An empty body means building the details failed. The page then gets a 404
                // carrying only the CORS header, instead of an empty 200.
                if (body.Length == 0)
                {
                    e.Response = core.Environment.CreateWebResourceResponse(null, 404, "Plexus Interop Not Available", "Access-Control-Allow-Origin: *");
                    return;
                }

                var stream = new MemoryStream(body);
                e.Response = core.Environment.CreateWebResourceResponse(stream, 200, "OK", headers);
            }
            catch (Exception ex)
            {
                Log.Warn("Failed handling plexus details request", ex);
            }
        }
    }
}
