/*
 * Downloads an application's icon or screenshot from the toolbar server into memory and returns
 * the raw bytes. Both methods follow one path: build a URL from the current server location in
 * IToolbarContext, hand a DownloadContext wrapping a MemoryStream to IDownloadServiceClient, then
 * copy the stream into an array. Any exception is logged as a warning and turned into a null
 * result, so callers must treat null as "nothing downloaded".
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.DownloadService;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Common.Logging;

namespace BrariVan.Toolbar.DataAccess.Http
{
    internal class AppIconService : IAppIconService
    {
        private static readonly ILog Log = LogManager.GetLogger<AppIconService>();
        /// <summary>
        /// Shared by icons and screenshots; both downloads use the same default download
        /// options (no WebSSO token, concurrent).
        /// </summary>
        private static readonly DownloadOptions IconDownloadOptions = new DownloadOptions();
        private readonly IDownloadServiceClient _downloadServiceClient;
        private readonly IToolbarContext _toolbarContext;

        public AppIconService(IDownloadServiceClient downloadServiceClient, IToolbarContext locationService)
        {
            Argument.RequireNotNull(downloadServiceClient, "downloadServiceClient");
            Argument.RequireNotNull(locationService, "locationService");

            _downloadServiceClient = downloadServiceClient;
            _toolbarContext = locationService;
        }

        public async Task<byte[]> GetIconAsync(int appId)
        {
            Log.TraceFormat("Try to download icon for id '{0}'", appId);

            var iconUri = new Uri(_toolbarContext.Location.ToolbarServerUri, string.Format("appmarket/icons/{0}/32", appId));
            Log.TraceFormat("Calculated icon url is '{0}'", iconUri.ToString());

            // Stays null unless DownloadAsync completes, so a failure partway through returns null
            // even if the stream already holds some bytes.
            byte[] icon = null;

            try
            {
                using (var stream = new MemoryStream())
                {
                    var downloadContext = new DownloadContext(iconUri, stream, options: IconDownloadOptions);
                    
                    // CancellationToken.None means the call runs until the download client
                    // finishes or throws.
                    await _downloadServiceClient.DownloadAsync(downloadContext, CancellationToken.None);
                    icon = stream.ToArray();

                    Log.TraceFormat("Icon '{0}' successfully downloaded", iconUri.ToString());
                }
            }
            catch (Exception exc)
            {
                // Every exception type is caught, including any raised while building the download
                // context. Only its message is logged, and the method never rethrows.
                Log.WarnFormat(
                    "Failed to load icon from server for application with id {0}, icon from local cache will be loaded if available. Error: {1}",
                    appId,
                    exc.Message);
            }

            return icon;
        }

        /// <summary>
        /// Same flow as GetIconAsync but against appmarket/screenshot/{appId}, with no size
        /// segment; returns null on failure.
        /// </summary>
        public async Task<byte[]> GetScreenshotAsync(int appId)
        {
            Log.TraceFormat("Try to download screenshot for id '{0}'", appId);

            var iconUri = new Uri(_toolbarContext.Location.ToolbarServerUri, string.Format("appmarket/screenshot/{0}", appId));
            Log.TraceFormat("Calculated screenshot url is '{0}'", iconUri.ToString());

            byte[] icon = null;

            try
            {
                using (var stream = new MemoryStream())
                {
                    var downloadContext = new DownloadContext(iconUri, stream, options: IconDownloadOptions);

                    await _downloadServiceClient.DownloadAsync(downloadContext, CancellationToken.None);
                    icon = stream.ToArray();

                    Log.TraceFormat("Screenshot '{0}' successfully downloaded", iconUri.ToString());
                }
            }
            catch (Exception exc)
            {
                Log.WarnFormat(
                    "Failed to screenshot icon from server for application with id {0} Error: {1}",
                    appId,
                    exc.Message);
            }

            return icon;
        }
    }
}
