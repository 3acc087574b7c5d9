/*
 * Stores the raw my-apps JSON on disk for each user and reads it back as an IAppsDto. Every
 * operation builds the cache path from the current session's user login, so all three public
 * methods throw InvalidOperationException when there is no session. Saving logs and swallows
 * storage errors. Availability means the file exists and is not empty. Loading throws when storage
 * returns null or the content cannot be turned into apps.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Toolbar.DataAccess.MyAppsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    [ManualRegistration]
    internal class MyAppsDiskCache : IMyAppsDiskCache
    {
        private static readonly ILog Log = LogManager.GetLogger<MyAppsDiskCache>();

        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IFileStorageFactory _localStorageFactory;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IToolbarContext _toolbarContext;

        public MyAppsDiskCache(IToolbarDirectoriesProvider toolbarDirectoriesProvider, IFileStorageFactory localStorageFactory, IJsonSerializer jsonSerializer, IToolbarContext toolbarContext)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _localStorageFactory = localStorageFactory;
            _jsonSerializer = jsonSerializer;
            _toolbarContext = toolbarContext;
        }

        public void UpdateMyAppsCache(string content)
        {
            // The path is resolved outside the try, so a missing session propagates to the caller
            // rather than being logged.
            var cacheFilePath = GetCacheFilePath();

            try
            {
                var fileStorage = _localStorageFactory.Create(cacheFilePath);
                fileStorage.Store(content);
            }
            catch (Exception exception)
            {
                // The caller is not told that the save failed; the previous file, if any, stays in
                // place.
                Log.Warn("An error occurred while trying to save apps to local storage", exception);
            }
        }

        public bool IsLocalCacheAvailable()
        {
            var cacheFileInfo = new FileInfo(GetCacheFilePath());
            // A zero-length file counts as unavailable.
            return cacheFileInfo.Exists && cacheFileInfo.Length > 0;
        }

        public async Task<IAppsDto> LoadAppsFromLocalStorage()
        {
            var cacheFilePath = GetCacheFilePath();
            var serializedMyApps = _localStorageFactory.Create(cacheFilePath).Load();

            if (serializedMyApps == null)
                throw new Exception("There was no apps saved to local storage.");

            try
            {
                var responseDto = await _jsonSerializer.DeserializeAsync<MyAppsResponseDto>(serializedMyApps);
                // The disk copy holds only the response body, so the last-modified and entity-tag
                // slots are null; attributes are also passed as null even though the DTO parses
                // them.
                return new AppsDto(responseDto.AppDetails, responseDto.Workspaces, null,
                    null, responseDto.ConnectedLocationName, null);
            }
            catch
            {
                // Any failure is replaced with this message, including a null result from the
                // serializer, which fails on responseDto.AppDetails; the original exception is
                // dropped.
                throw new Exception("Outdated local my apps cache, need to restart the Toolbar");
            }
        }

        private string GetCacheFilePath()
        {
            return _toolbarDirectoriesProvider.GetMyAppsCacheFilePath(GetUserLogin());
        }

        private string GetUserLogin()
        {
            var session = _toolbarContext.Session;
            if (session == null)
            {
                throw new InvalidOperationException("Toolbar is not authenticated");
            }

            return session.UserLogin;
        }
    }
}
