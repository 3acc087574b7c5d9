/*
 * Runs AppIconFileCache against a temporary folder and a served icon list to check when icon files
 * are written and when updates are announced. Folders gives each icon size its own subfolder under
 * a unique temp root, and IconService hands out a copy of its list on every request.
 * InitializeIconStorages pulls the icons, writes a file per size and reports through
 * CachedIconsUpdatedStream. The test counts those reports to tell a rewrite from a skipped one.
 * Dispose deletes the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AppIcons;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.AppIcons;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    // The app icon file cache over the real file system: icons the service serves are kept as
    // files per size and found again by app key. The icon service and the folders are the test's.
    public class AppIconFileCacheTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format makes the root unique for each test instance, so parallel or
        /// earlier runs don't share files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "AppIconFileCacheTests_" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void Served_icons_are_stored_per_size_and_rewritten_only_when_newer()
        {
            // LastUpdated is a day in the past, so files written now are newer than the server's
            // icons; Icon64 is null.
            var service = new IconService { Icons = { new Icons("app-a", new byte[] { 24 }, new byte[] { 32 }, null, DateTimeOffset.UtcNow.AddDays(-1)) } };
            var cache = new AppIconFileCache(new Folders(_root), service, new FileSystem());
            var updates = 0;
            // Counts each report of updated icons.
            cache.CachedIconsUpdatedStream.Subscribe(_ => updates++);

            // Before initialization, no file exists and the lookup returns null.
            Assert.Null(cache.GetIconCacheFilePathForApp("app-a", AppIconSize.Icon24));
            cache.InitializeIconStorages();

            Assert.Equal(new byte[] { 24 }, File.ReadAllBytes(cache.GetIconCacheFilePathForApp("app-a", AppIconSize.Icon24)));
            Assert.Equal(new byte[] { 32 }, File.ReadAllBytes(cache.GetIconCacheFilePathForApp("app-a", AppIconSize.Icon32)));
            // A null 64-pixel icon leaves no file, so the lookup returns null.
            Assert.Null(cache.GetIconCacheFilePathForApp("app-a", AppIconSize.Icon64));
            Assert.Equal(1, updates);

            // The same icons again: the files are newer, nothing is written or announced.
            service.Icons[0] = new Icons("app-a", new byte[] { 99 }, new byte[] { 32 }, null, DateTimeOffset.UtcNow.AddDays(-1));
            cache.InitializeIconStorages();
            // The server's date is still a day old, so the file keeps the original byte even
            // though the served Icon24 is now 99.
            Assert.Equal(new byte[] { 24 }, File.ReadAllBytes(cache.GetIconCacheFilePathForApp("app-a", AppIconSize.Icon24)));
            Assert.Equal(1, updates);

            // An icon changed on the server after the file was written replaces it.
            service.Icons[0] = new Icons("app-a", new byte[] { 25 }, new byte[] { 32 }, null, DateTimeOffset.UtcNow.AddDays(1));
            // The server's date is now a day ahead of the file, so the icon is rewritten and a
            // second update is reported.
            cache.InitializeIconStorages();
            Assert.Equal(new byte[] { 25 }, File.ReadAllBytes(cache.GetIconCacheFilePathForApp("app-a", AppIconSize.Icon24)));
            Assert.Equal(2, updates);
        }

        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        private sealed class Folders : IAppIconsCacheFolderProvider
        {
            public Folders(string root) { BaseAppIconsFolder = root; }
            public string BaseAppIconsFolder { get; }
            /// <summary>
            /// Each size gets a subfolder named by the enum value's name, for example Icon24.
            /// </summary>
            public string GetFolderForAppIconsCache(AppIconSize appIconSize) => Path.Combine(BaseAppIconsFolder, appIconSize.ToString());
        }

        private sealed class IconService : IAppIconsServiceClient
        {
            public List<IAppIconsInfo> Icons { get; } = new List<IAppIconsInfo>();
            /// <summary>
            /// Returns a copy, so replacing an entry in Icons later doesn't change a list the cache
            /// already received.
            /// </summary>
            public Task<IList<IAppIconsInfo>> RequestIconsForAllApplications() => Task.FromResult<IList<IAppIconsInfo>>(new List<IAppIconsInfo>(Icons));
        }

        private sealed class Icons : IAppIconsInfo
        {
            public Icons(string appKey, byte[] icon24, byte[] icon32, byte[] icon64, DateTimeOffset lastUpdated)
            {
                AppKey = appKey; Icon24 = icon24; Icon32 = icon32; Icon64 = icon64; LastUpdated = lastUpdated;
            }

            public string AppKey { get; }
            public byte[] Icon24 { get; }
            public byte[] Icon32 { get; }
            public byte[] Icon64 { get; }
            public DateTimeOffset LastUpdated { get; }
        }
    }
}
