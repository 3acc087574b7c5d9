/*
 * Persists user preferences to local files, one set per user. A snapshot file holds the preference
 * data with its timestamp and entity tag. An optional archive location uses the same format. An
 * updates file holds the array of pending PreferenceUpdate items. Every file path comes from the
 * path functions passed in, fed with the name from
 * `IToolbarContext.UserNameAfterFirstAuthentication`, so nothing can be read or written before the
 * first authentication. The snapshot methods let their errors reach the caller. The update methods
 * log failures and swallow them.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.FileCache;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    internal class PreferencesCacheRepository : IPreferencesCacheRepository
    {
        private static readonly ILog Log = LogManager.GetLogger<PreferencesCacheRepository>();

        private readonly IFileStorageFactory _fileStorageFactory;
        private readonly IJsonSerializer _jsonSerializer;
        private readonly IToolbarContext _toolbarContext;

        /// <summary>
        /// Takes (user name, suffix) and returns the snapshot file path.
        /// </summary>
        private readonly Func<string, string, string> _getCacheFilePath;
        /// <summary>
        /// Same inputs as `_getCacheFilePath`, but returns the archive-location path used when
        /// `dropToArchiveDir` is set.
        /// </summary>
        private readonly Func<string, string, string> _getPreferenceArchiveFilePath;
        /// <summary>
        /// Takes only the user name; pending updates have no suffix variants.
        /// </summary>
        private readonly Func<string, string> _getUpdatesFilePath;

        public PreferencesCacheRepository(IFileStorageFactory fileStorageFactory, IJsonSerializer jsonSerializer,
            IToolbarContext toolbarContext, Func<string, string, string> getCacheFilePath,
            Func<string, string, string> getPreferenceArchiveFilePath, Func<string, string> getUpdatesFilePath)
        {
            _fileStorageFactory = fileStorageFactory;
            _jsonSerializer = jsonSerializer;
            _toolbarContext = toolbarContext;
            _getCacheFilePath = getCacheFilePath;
            _getPreferenceArchiveFilePath = getPreferenceArchiveFilePath;
            _getUpdatesFilePath = getUpdatesFilePath;
        }

        /// <summary>
        /// Returns null when the file is missing or deserializes to null. The throw from
        /// GetUserNameForCache is not caught here.
        /// </summary>
        public async Task<IPreferencesDiff> LoadFromLocalStorage()
        {
            Log.Info("Loading user preferences from local storage");

            var fileStorage = GetPreferencesCacheFileStorage();
            var cachedItem = fileStorage.Load();
            if (cachedItem == null)
            {
                return null;
            }

            var preferencesStorage = await _jsonSerializer.DeserializeAsync<PreferencesStorage>(cachedItem);
            if (preferencesStorage == null)
            {
                return null;
            }

            // The stored `Data` must be a JSON object text, or `JObject.Parse` throws.
            return new PreferencesDiff(JObject.Parse(preferencesStorage.Data), preferencesStorage.Timestamp,
                preferencesStorage.EntityTag);
        }

        /// <summary>
        /// The `suffix` and `dropToArchiveDir` values only pick the target file. The content
        /// written has the same PreferencesStorage shape in every case.
        /// </summary>
        public async Task SaveSnapshotToLocalStorage(JToken objectToSave, DateTimeOffset? timestamp, string entityTag,
            string suffix = null, bool dropToArchiveDir = false)
        {
            var fileStorage = GetPreferencesCacheFileStorage(suffix, dropToArchiveDir);

            var storage = new PreferencesStorage
            {
                Data = (objectToSave ?? (JToken) new JObject()).ToString(Formatting.None),
                Timestamp = timestamp,
                EntityTag = entityTag
            };

            var json = await _jsonSerializer.SerializeAsync(storage);
            fileStorage.Store(json);
        }

        /// <summary>
        /// Any failure, including a user who was never authenticated, yields an empty array instead
        /// of an exception.
        /// </summary>
        public async Task<IPreferenceUpdate[]> LoadUpdatesFromStorageSafe()
        {
            try
            {
                Log.Info("Loading user preferences updates from local storage");

                var fileStorage = GetUpdatesCacheFileStorage();
                var cachedItem = fileStorage.Load();
                if (cachedItem == null)
                {
                    return new IPreferenceUpdate[0];
                }

                // The concrete type is used for deserialization. Array covariance lets a
                // `PreferenceUpdate[]` be returned as `IPreferenceUpdate[]`.
                var storage = await _jsonSerializer.DeserializeAsync<PreferenceUpdate[]>(cachedItem);
                return storage ?? new IPreferenceUpdate[0];
            }
            catch (Exception e)
            {
                Log.WarnFormat("An error occurred while trying to load preferences updates from local storage", e);
                return new IPreferenceUpdate[0];
            }
        }

        /// <summary>
        /// Writes the whole array in one piece. Errors are logged and swallowed, so callers can't
        /// tell whether the write succeeded.
        /// </summary>
        public async Task SaveUpdateToStorage(IPreferenceUpdate[] updates)
        {
            try
            {
                Log.InfoFormat("Saving {0} pending user preferences updates to local storage", updates.Length);

                var fileStorage = GetUpdatesCacheFileStorage();

                var json = await _jsonSerializer.SerializeAsync(updates);
                fileStorage.Store(json);
            }
            catch (Exception e)
            {
                Log.Warn("An error occurred while trying to save preferences updates to local storage", e);
            }
        }

        private IFileStorage GetPreferencesCacheFileStorage(string suffix = null, bool useArchiveDir = false)
        {
            var lastUser = GetUserNameForCache();
            var cacheFilePath = useArchiveDir
                ? _getPreferenceArchiveFilePath(lastUser, suffix)
                : _getCacheFilePath(lastUser, suffix);
            return _fileStorageFactory.Create(cacheFilePath);
        }

        private IFileStorage GetUpdatesCacheFileStorage()
        {
            var user = GetUserNameForCache();
            var cacheFilePath = _getUpdatesFilePath(user);
            return _fileStorageFactory.Create(cacheFilePath);
        }

        /// <summary>
        /// Keys every cache file by the user name from the first authentication. It throws while no
        /// authentication has happened.
        /// </summary>
        private string GetUserNameForCache()
        {
            var lastUser = _toolbarContext.UserNameAfterFirstAuthentication;
            if (lastUser == null)
            {
                // means toolbar was never authenticated
                throw new InvalidOperationException("Toolbar has never been authenticated");
            }

            return lastUser;
        }
    }
}
