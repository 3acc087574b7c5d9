/*
 * Stores and reads raw icon bytes on disk, one file per app id in the app icon cache directory,
 * through the file-system abstraction. Load returns null when no file exists, so a miss is not an
 * error; Store writes to the same derived path.
 */
using System.IO;
using BrariVan.Toolbar.Foundation.IO;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.IconService
{
    internal class IconDiskRepository : IIconDiskRepository
    {
        private static readonly ILog Log = LogManager.GetLogger<IconDiskRepository>();

        private readonly IToolbarDirectoriesProvider _toolbarDirectoryProvider;
        private readonly IFileSystem _fileSystem;

        public IconDiskRepository(IToolbarDirectoriesProvider toolbarDirectoryProvider,
            IFileSystem fileSystem)
        {
            _toolbarDirectoryProvider = toolbarDirectoryProvider;
            _fileSystem = fileSystem;
        }

        public byte[] Load(int appId)
        {
            var iconCachePath = GetAppIconCachePath(appId);

            if (_fileSystem.FileExists(iconCachePath))
            {
                Log.TraceFormat("Icon for app id {0} found in disk cache at {1}", appId, iconCachePath);
                return _fileSystem.ReadAllBytes(iconCachePath);
            }

            Log.DebugFormat("Icon for app id {0} NOT found in disk cache", appId);
            // Callers must treat null as a cache miss.
            return null;
        }

        public void Store(int appId, byte[] image)
        {
            var iconCachePath = GetAppIconCachePath(appId);
            Log.DebugFormat("Icon for app id {0} cached to {1}", appId, iconCachePath);

            _fileSystem.WriteAllBytes(iconCachePath, image);
        }

        private string GetAppIconCachePath(int appId)
        {
            // The name is always the id plus .png, whatever format the bytes hold; for app id 42
            // the file is 42.png inside AppIconCache.
            return Path.Combine(_toolbarDirectoryProvider.AppIconCache, $"{appId}.png");
        }
    }
}
