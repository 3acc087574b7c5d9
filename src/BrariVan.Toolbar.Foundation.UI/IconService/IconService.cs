/*
 * Supplies app images for the UI, keeping one view model per app id in the shared icon cache. On a
 * cache miss the app is looked up in the apps cache: its embedded image bytes become the main icon
 * and a file from the app-icon file cache becomes the 24x24 icon, each replaced by the default
 * provider's image when absent or unreadable. An unknown id gets the default view model.
 * Screenshots are downloaded on the thread pool and decoded into an image.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppIcons;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.SplashScreen;
using Common.Logging;
using System.Windows.Media.Imaging;

namespace BrariVan.Toolbar.Foundation.UI.IconService
{
    internal sealed class IconService : IIconService
    {
        private static readonly ILog Log = LogManager.GetLogger<IconService>();

        private readonly IAppIconService _appIconDownloadService;
        private readonly IAppsCache _appsCache;
        private readonly IIconCache _iconCache;
        private readonly IDefaultAppImageProvider _defaultAppImageProvider;
        private readonly IAppIconFileCache _appIconFileCache;
        private readonly IFileSystem _fileSystem;

        public IconService(
            IAppIconService appIconDownloadService,
            IAppsCache appsCache,
            IIconCache iconCache,
            IDefaultAppImageProvider defaultAppImageProvider,
            IAppIconFileCache appIconFileCache,
            IFileSystem fileSystem)
        {
            _appIconDownloadService = appIconDownloadService;
            _appsCache = appsCache;
            _iconCache = iconCache;
            _defaultAppImageProvider = defaultAppImageProvider;
            _appIconFileCache = appIconFileCache;
            _fileSystem = fileSystem;
        }

        public AppImageViewModel GetAppImage(int appId)
        {
            // GetOrAdd may run the factory more than once for the same id under concurrent calls,
            // but only one result is kept. An unknown id caches the default view model, so it
            // stays the default even if the app appears in the apps cache later.
            return _iconCache.Icons.GetOrAdd(appId, appIdArg =>
            {
                var app = _appsCache.AllApps.FirstOrDefault(x => x.AppId == appId);

                if (app != null)
                {
                    return new AppImageViewModel(LoadAppIcon(app), LoadAppIcon24(app));
                }

                Log.WarnFormat("Icon for app {0} was not found, default icon used", appId);
                return _defaultAppImageProvider.Default;
            });
        }

        private BitmapImage LoadAppIcon(IToolbarApp app)
        {
            if (app.ImageData != null && app.ImageData.Length > 0)
            {
                var bitmapImage = app.ImageData.GetBitmapImage();
                // A null result means the bytes could not be decoded into an image.
                if (bitmapImage != null)
                {
                    return bitmapImage;
                }
                else
                {
                    Log.WarnFormat("Built-in icon for app {0} could not be parsed", app.AppKey);
                    return _defaultAppImageProvider.Default.Image;
                }
            }

            Log.WarnFormat("Icon for app {0} was not found, default icon used", app.AppKey);
            return _defaultAppImageProvider.Default.Image;
        }

        private BitmapImage LoadAppIcon24(IToolbarApp app)
        {
            var path = _appIconFileCache.GetIconCacheFilePathForApp(app.AppKey, AppIconSize.Icon24);
            // A missing or empty path, or a path with no file behind it, skips loading entirely.
            if (string.IsNullOrEmpty(path) || !_fileSystem.FileExists(path))
                return _defaultAppImageProvider.Default.Image24;

            var bitmap = new BitmapImage();
            try
            {
                bitmap.BeginInit();
                // OnLoad reads and decodes the file during EndInit, so the file is not held open
                // and decode errors surface there; IgnoreImageCache forces a fresh read instead of
                // reusing an earlier image loaded from the same path.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(path);
            }
            finally
            {
                // EndInit runs even when setup throws, so BeginInit is always matched by EndInit.
                // A cached file that is not a readable image gets the default 24x24 image.
                try
                {
                    bitmap.EndInit();
                }
                catch (Exception)
                {
                    Log.WarnFormat("Cached 24x24 icon for app {0} could not be read, default icon used", app.AppKey);
                    bitmap = null;
                }
            }

            return bitmap ?? _defaultAppImageProvider.Default.Image24;
        }

        public async Task<ImageSource> GetAppScreenshot(int appId)
        {
            // Only the download runs on the thread pool; without ConfigureAwait(false), decoding
            // resumes on the caller's context.
            var screenshot = await TaskHelper.RunOnThreadPool(() => _appIconDownloadService.GetScreenshotAsync(appId));
            return screenshot.GetBitmapImage();
        }
    }
}
