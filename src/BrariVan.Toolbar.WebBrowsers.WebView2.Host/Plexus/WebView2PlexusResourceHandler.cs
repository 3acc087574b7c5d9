/*
 * Builds the UTF-8 JSON body that tells a page where the Plexus broker's web sockets listen. It
 * starts from the interop settings' port and lets environment variables on the descriptor override
 * that port and add an app instance id and a secure port. The work is synchronous and wrapped in a
 * completed task. Any exception yields an empty array, which the caller answers with 404.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.WebBrowsers.Common;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Plexus
{
    internal sealed class WebView2PlexusResourceHandler
    {
        private static readonly ILog Log = LogManager.GetLogger<WebView2PlexusResourceHandler>();

        public Task<byte[]> TryBuildResponseAsync(WebBrowserInteropSettings interopSettings, BrowserApplicationDescriptor descriptor)
        {
            try
            {
                Log.Info("WebView2PlexusResourceHandler");
                string appInstanceId = null;
                // A null interopSettings leaves the port at 0 unless the environment supplies one.
                var port = interopSettings?.WebSocketServerPort ?? 0;
                int? wssPort = null;

                if (descriptor != null)
                {
                    if (descriptor.EnvironmentVariables.TryGetValue("PLEXUS_APP_INSTANCE_ID", out var envAppId))
                    {
                        appInstanceId = envAppId;
                    }

                    // A value that does not parse is ignored. With PLEXUS_BROKER_WEBSOCKET_PORT
                    // set to "abc" and an interop port of 5000, the port stays 5000.
                    if (descriptor.EnvironmentVariables.TryGetValue("PLEXUS_BROKER_WEBSOCKET_PORT", out var envPortString)
                        && int.TryParse(envPortString, out var envPort))
                    {
                        port = envPort;
                    }

                    // The secure port stays null unless this variable holds a parsable integer.
                    if (descriptor.EnvironmentVariables.TryGetValue("PLEXUS_BROKER_WEBSOCKETSECURE_PORT", out var envWssPortString)
                        && int.TryParse(envWssPortString, out var envWssPort))
                    {
                        wssPort = envWssPort;
                    }
                }

                if (port == 0)
                {
                    port = interopSettings?.WebSocketServerPort ?? 0;
                }

                // With port 5000, no secure port and no instance id, this serializes to
                // {"ws":{"port":5000,"wssPort":null}}, since only appInstanceId drops nulls.
                var detailsDto = new WebView2PlexusDetailsDto(new WebView2PlexusWebSocketSettingsDto(port, wssPort), appInstanceId);
                var json = JsonConvert.SerializeObject(detailsDto);
                return Task.FromResult(Encoding.UTF8.GetBytes(json));
            }
            catch (Exception ex)
            {
                Log.Warn("Failed to build Plexus details response", ex);
                return Task.FromResult(Array.Empty<byte>());
            }
        }
    }
}
