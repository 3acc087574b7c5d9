using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using BrariVan.Toolbar.DataAccess.AppIcons;
using BrariVan.Toolbar.Foundation.IO;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.AppIcons
{
    /// <summary>
    /// Keeps the icons served for the user's apps as files, one folder per icon size and one
    /// file per app key. A file is rewritten only when the server's icon is newer than it.
    /// </summary>
    [ManualRegistration]
    internal sealed class AppIconFileCache : IAppIconFileCache
    {
        private static readonly ILog Log = LogManager.GetLogger<AppIconFileCache>();

        private static readonly AppIconSize[] IconSizes = { AppIconSize.Icon24, AppIconSize.Icon32, AppIconSize.Icon64 };

        private readonly IAppIconsCacheFolderProvider _folderProvider;
        private readonly IAppIconsServiceClient _appIconsServiceClient;
        private readonly IFileSystem _fileSystem;
        private readonly Subject<Unit> _cachedIconsUpdated = new Subject<Unit>();

        public AppIconFileCache(IAppIconsCacheFolderProvider folderProvider, IAppIconsServiceClient appIconsServiceClient, IFileSystem fileSystem)
        {
            _folderProvider = folderProvider;
            _appIconsServiceClient = appIconsServiceClient;
            _fileSystem = fileSystem;
        }

        public IObservable<Unit> CachedIconsUpdatedStream => _cachedIconsUpdated;

        /// <summary>
        /// Returns null while no icon of that size is cached for the app.
        /// </summary>
        public string GetIconCacheFilePathForApp(string appKey, AppIconSize iconSize)
        {
            if (string.IsNullOrEmpty(appKey))
                return null;

            var path = GetIconFilePath(appKey, iconSize);
            return _fileSystem.FileExists(path) ? path : null;
        }

        /// <summary>
        /// Creates the folders, then fetches the icons of all the user's apps and stores the
        /// new ones. Subscribers hear of it once, when at least one file changed.
        /// </summary>
        public void InitializeIconStorages()
        {
            foreach (var size in IconSizes)
            {
                var folder = _folderProvider.GetFolderForAppIconsCache(size);
                if (!_fileSystem.DirectoryExists(folder))
                    _fileSystem.CreateDirectory(folder);
            }

            var icons = _appIconsServiceClient.RequestIconsForAllApplications().GetAwaiter().GetResult();
            var updatedCount = 0;
            foreach (var info in icons.Where(i => !string.IsNullOrEmpty(i.AppKey)))
            {
                updatedCount += IconSizes.Count(size => StoreIcon(info.AppKey, size, GetIcon(info, size), info.LastUpdated));
            }

            Log.Info($"App icons cache initialized: {icons.Count} apps, {updatedCount} icon files written");
            if (updatedCount > 0)
                _cachedIconsUpdated.OnNext(Unit.Default);
        }

        private bool StoreIcon(string appKey, AppIconSize size, byte[] icon, DateTimeOffset lastUpdated)
        {
            if (icon == null || icon.Length == 0)
                return false;

            var path = GetIconFilePath(appKey, size);
            if (_fileSystem.FileExists(path) && _fileSystem.GetFileInfo(path).LastWriteTime.ToUniversalTime() >= lastUpdated.UtcDateTime)
                return false;

            _fileSystem.WriteAllBytes(path, icon);
            return true;
        }

        private string GetIconFilePath(string appKey, AppIconSize size)
        {
            return Path.Combine(_folderProvider.GetFolderForAppIconsCache(size), appKey + ".png");
        }

        private static byte[] GetIcon(IAppIconsInfo info, AppIconSize size)
        {
            switch (size)
            {
                case AppIconSize.Icon24:
                    return info.Icon24;
                case AppIconSize.Icon64:
                    return info.Icon64;
                default:
                    return info.Icon32;
            }
        }
    }
}
