using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService
{
    /// <summary>
    /// The common part of the preferences and layout managers: reads and writes go to the cache,
    /// local changes are queued and kept on disk until the preferences service accepts them, and the
    /// service's state is loaded at init and merged on every cache update. The cache files, the
    /// cache, the service client and the validation rule come from the subclass.
    /// </summary>
    internal abstract class PreferencesManagerBase : IPreferencesManager
    {
        private readonly IPreferenceUpdateBuilder _preferenceUpdateBuilder;
        private readonly IDateTimeService _dateTimeService;
        private readonly ILog _log;
        private readonly IToolbarContextWriter _toolbarContextWriter;
        private readonly IFeatureFlagManager _featureFlagManager;
        private int _retryCount;

        protected PreferencesManagerBase(IPreferenceUpdateBuilder preferenceUpdateBuilder, IDateTimeService dateTimeService, ILog log,
            IToolbarContextWriter toolbarContextWriter, IFeatureFlagManager featureFlagManager)
        {
            _preferenceUpdateBuilder = preferenceUpdateBuilder;
            _dateTimeService = dateTimeService;
            _log = log;
            _toolbarContextWriter = toolbarContextWriter;
            _featureFlagManager = featureFlagManager;
        }

        protected abstract IPreferencesCacheRepository CacheRepository { get; }
        protected abstract IPreferencesCache Cache { get; }
        protected abstract IUserPreferencesServiceClient ServiceClient { get; }

        /// <summary>
        /// True saves an update that Validate rejected; the rejection is still reported.
        /// </summary>
        protected abstract bool ForceSaveUpdate { get; }

        /// <summary>
        /// When set, the state read from disk at init is also copied to the archive under this suffix.
        /// </summary>
        protected virtual string StartupFileCopyArchiveSuffix => null;

        /// <summary>
        /// Returns the reason a value may not be written under the key, or null when it may.
        /// </summary>
        protected abstract string Validate(string key, string value);

        public bool IsAvailable => Cache.Initialized.IsCompleted && !Cache.IsUnavailable;

        public event Action<PreferenceUpdateDto> PreferenceUpdated;

        public event Action<string> OnValidationError;

        public async Task<bool> TryInit()
        {
            IPreferencesDiff local = null;
            try
            {
                local = await CacheRepository.LoadFromLocalStorage();
                Cache.Recreate(local?.Data, local?.Timestamp, local?.EntityTag);
                foreach (var update in await CacheRepository.LoadUpdatesFromStorageSafe() ?? new IPreferenceUpdate[0])
                {
                    Cache.AddUpdate(update);
                }

                var suffix = StartupFileCopyArchiveSuffix;
                if (local?.Data != null && suffix != null)
                {
                    await CacheRepository.SaveSnapshotToLocalStorage(local.Data, local.Timestamp, local.EntityTag, suffix, dropToArchiveDir: true);
                }
            }
            catch (Exception e)
            {
                _log.Error("Failed to load preferences from local storage", e);
            }

            try
            {
                var server = await ServiceClient.LoadData(false);
                Cache.Recreate(server.Data, server.Timestamp, server.EntityTag);
                await TrySynchronizeWithServer();
                return true;
            }
            catch (Exception e)
            {
                _log.Error("Failed to load preferences from the server", e);
            }

            if (local?.Data != null)
            {
                return true;
            }

            Cache.SetUnavailable();
            return false;
        }

        public async Task<string> Get(string key)
        {
            await Cache.Initialized;
            return Cache.GetData(key);
        }

        public async Task Set(string key, string value, bool raiseEventOnChange = false)
        {
            var error = Validate(key, value);
            if (error != null)
            {
                _log.Warn(error);
                OnValidationError?.Invoke(error);
                if (!ForceSaveUpdate)
                {
                    return;
                }
            }

            await Cache.Initialized;
            var oldValue = raiseEventOnChange ? Cache.GetData(key) : null;
            Cache.AddUpdate(_preferenceUpdateBuilder.Build(key, value, _dateTimeService.UtcNow()));
            await CacheRepository.SaveUpdateToStorage(Cache.GetAllUpdates());

            if (raiseEventOnChange && oldValue != value)
            {
                PreferenceUpdated?.Invoke(new PreferenceUpdateDto { Key = key, Data = value });
            }
        }

        public async Task<T> GetValueAsync<T>(string key, T defaultValue = default)
        {
            var data = await Get(key);
            return data == null ? defaultValue : JsonConvert.DeserializeObject<T>(data);
        }

        public Task WriteValueAsync<T>(string key, T value)
        {
            return Set(key, JsonConvert.SerializeObject(value));
        }

        public Task ArchiveCurrentStateAsync(string suffix)
        {
            return CacheRepository.SaveSnapshotToLocalStorage(Cache.FullState, Cache.Timestamp, Cache.EntityTag, suffix, dropToArchiveDir: true);
        }

        public async Task SaveStateOnDisk()
        {
            if (!IsAvailable)
            {
                return;
            }

            await CacheRepository.SaveSnapshotToLocalStorage(Cache.FullState, Cache.Timestamp, Cache.EntityTag);
            await CacheRepository.SaveUpdateToStorage(Cache.GetAllUpdates());
        }

        /// <summary>
        /// Sends the queued updates one by one. An update the service accepts leaves the queue; one it
        /// answers with a newer state is sent again after that state is loaded, up to the policies'
        /// retry count when retries are allowed. The updates left are kept on disk.
        /// </summary>
        public async Task<bool> TrySynchronizeWithServer(bool allowRetry = true)
        {
            var allSent = true;
            foreach (var update in Cache.GetAllUpdates())
            {
                var attemptsLeft = allowRetry ? _retryCount + 1 : 1;
                var sent = false;
                while (!sent && attemptsLeft-- > 0)
                {
                    var result = await ServiceClient.SaveData(update, Cache.Timestamp, Cache.EntityTag);
                    switch (result.Status)
                    {
                        case SaveOperationStatus.Success:
                            Cache.TryRemoveUpdate(update);
                            Cache.Merge(new JObject(), result.Timestamp, result.EntityTag);
                            sent = true;
                            break;
                        case SaveOperationStatus.FullUpdateRequired:
                            var full = await ServiceClient.LoadData(true);
                            Cache.Recreate(full.Data, full.Timestamp, full.EntityTag);
                            break;
                        case SaveOperationStatus.SynchronizationRequired:
                            var diff = await ServiceClient.LoadDataDiff(Cache.Timestamp, Cache.EntityTag);
                            Cache.Merge(diff.Data, diff.Timestamp, diff.EntityTag);
                            Cache.ApplyLocalUpdates();
                            break;
                        case SaveOperationStatus.ToolbarNotAuthenticated:
                            attemptsLeft = 0;
                            break;
                    }
                }

                allSent &= sent;
            }

            await CacheRepository.SaveUpdateToStorage(Cache.GetAllUpdates());
            return allSent;
        }

        /// <summary>
        /// Sends what is queued, then merges what changed on the service since the cache's state.
        /// </summary>
        public async Task UpdateCache()
        {
            if (!IsAvailable)
            {
                return;
            }

            await TrySynchronizeWithServer();
            var diff = await ServiceClient.LoadDataDiff(Cache.Timestamp, Cache.EntityTag);
            Cache.Merge(diff.Data, diff.Timestamp, diff.EntityTag);
            Cache.ApplyLocalUpdates();
        }

        public void SetClientPolicies(PreferencesPoliciesDto policies)
        {
            _retryCount = policies?.RetryCount ?? 0;
            ServiceClient.SetPolicies(policies);
        }
    }
}
