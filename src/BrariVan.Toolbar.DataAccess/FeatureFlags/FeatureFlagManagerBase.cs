/*
 * Keeps a cache of boolean feature flags fetched through a service client and answers flag lookups
 * from it. Initialize tries the server first, then falls back to flags saved in local storage, and
 * turns toolbar safe mode on when neither yields flags. Either way, it then completes a task that
 * readers can await. UpdateFeatureFlags repeats the server fetch as a conditional request using
 * the cached ETag and modified-since date; each received set replaces the cache and is saved
 * locally. The three lookup methods differ only in how they treat an unfinished initialization.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Threading;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    [ManualRegistration]
    public class FeatureFlagManagerBase
    {
        /// <summary>
        /// Completed once Initialize has finished, whatever the outcome. GetFlagValueAsync awaits
        /// it and Initialized reports it.
        /// </summary>
        private readonly TaskCompletionSource _initializationCompletionSource = new TaskCompletionSource();

        private readonly FeatureFlagsCache _featureFlagsCache = new FeatureFlagsCache();
        private readonly IFeatureFlagServiceClientBase _featureFlagServiceClient;
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarContextWriter _toolbarContextWriter;

        private readonly ILog Log;
        /// <summary>
        /// Set only when this instance turned safe mode on and never cleared. This lets the
        /// instance end only a safe mode it started itself.
        /// </summary>
        private bool _safeModeNotified = false;

        public FeatureFlagManagerBase(IFeatureFlagServiceClientBase featureFlagServiceClient, IToolbarContext toolbarContext, IToolbarContextWriter toolbarContextWriter, ILog log)
        {
            _featureFlagServiceClient = featureFlagServiceClient;
            _toolbarContext = toolbarContext;
            _toolbarContextWriter = toolbarContextWriter;
            Log = log;
        }

        public bool Initialized => _initializationCompletionSource.Task.IsCompleted;

        public async Task Initialize()
        {
            var result = await UpdateFeatureFlagInternal();

            // Only a freshly received set counts as success; NotModified and Failed both fall
            // through to local storage.
            if (result == SyncResponseResult.FlagReceived)
            {
                TaskHelper.TryCompleteOnThreadPool(_initializationCompletionSource);
                return;
            }

            Log.Warn("Failed to update feature flags from server, try to load from local storage");

            var featureFlagResponse = await _featureFlagServiceClient.LoadFeatureFlagsFromLocalStorageSafe();

            if (featureFlagResponse == null)
            {
                Log.Error("Failed to get feature flags");
                // Safe mode is requested only if it is not already on, and the flag records that
                // this instance requested it.
                if (!_toolbarContext.IsToolbarSafeModeOn)
                {
                    _safeModeNotified = true;
                    _toolbarContextWriter.NotifyToolbarSafeModeOn();
                }
            }
            else
            {
                UpdateFeatureFlags(_featureFlagsCache, featureFlagResponse);
            }

            // Reached on both the local-storage success and failure paths. Waiting readers are
            // released either way, and with no flags they get their default values.
            TaskHelper.TryCompleteOnThreadPool(_initializationCompletionSource);
        }

        public async Task UpdateFeatureFlags()
        {
            await UpdateFeatureFlagInternal();
        }

        private async Task<SyncResponseResult> UpdateFeatureFlagInternal()
        {
            // Sends the cached ETag and modified-since date, both null before any flags are
            // applied, so the server can answer NotModified when nothing changed.
            var response = await _featureFlagServiceClient.GetFeatureFlags(
                _featureFlagsCache.LastModifiedSince,
                _featureFlagsCache.LastETag);

            // NotModified leaves the cache and local storage untouched.
            if (response.Result == SyncResponseResult.NotModified)
            {
                return response.Result;
            }

            if (response.Result == SyncResponseResult.FlagReceived)
            {
                // Receiving flags ends a safe mode that this instance started; a safe mode started
                // elsewhere is left on.
                if (_safeModeNotified && _toolbarContext.IsToolbarSafeModeOn)
                {
                    _toolbarContextWriter.NotifyToolbarSafeModeOff();
                }

                UpdateFeatureFlags(_featureFlagsCache, response);
                // The received set is saved so the local-storage fallback in Initialize can return
                // it later.
                await _featureFlagServiceClient.SaveFeatureFlagLocalStorage(response);
            }

            return response.Result;
        }

        /// <summary>
        /// Replaces the whole flag map rather than merging, so a flag missing from the new response
        /// falls back to the caller's default.
        /// </summary>
        private void UpdateFeatureFlags(FeatureFlagsCache featureFlagsCache, FeatureFlagResponse featureFlagResponse)
        {
            featureFlagsCache.Flags = featureFlagResponse.FeatureFlags;

            featureFlagsCache.LastETag = featureFlagResponse.ETag;
            featureFlagsCache.LastModifiedSince = featureFlagResponse.ModifiedSince;
        }

        public async Task<bool> GetFlagValueAsync(string flagName, bool defaultValue)
        {
            // TaskStatus values below RanToCompletion are the unfinished states, so the message is
            // logged only while initialization is still pending.
            if (_initializationCompletionSource.Task.Status < TaskStatus.RanToCompletion)
            {
                Log.Info($"Attempting to read Feature Flag '{flagName}', but Feature Flags are not initialized yet. Waiting for initialization to complete.");
            }

            await _initializationCompletionSource.Task;

            return GetFlagValueInternal(flagName, defaultValue);
        }

        /// <summary>
        /// Returns the flag value; throws if the feature flags are not initialized yet.
        /// Use GetFlagValueIfInitializedOrDefault or GetFlagValueAsync where initialization may not have completed.
        /// </summary>
        public bool GetFlagValue(string flagName, bool defaultValue)
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("Feature flag manager not initialized");
            }

            return GetFlagValueInternal(flagName, defaultValue);
        }

        /// <summary>
        /// Returns the flag value if it is known, otherwise the default value, without waiting for initialization.
        /// </summary>
        public bool GetFlagValueIfInitializedOrDefault(string flagName, bool defaultValue)
        {
            return GetFlagValueInternal(flagName, defaultValue);
        }

        private bool GetFlagValueInternal(string flagName, bool defaultValue)
        {
            // A null map or a missing name yields defaultValue. With Flags {"A": false}, ("A",
            // true) returns false and ("B", true) returns true.
            return _featureFlagsCache.Flags != null
                && _featureFlagsCache.Flags.TryGetValue(flagName, out var flagValue)
                    ? flagValue
                    : defaultValue;
        }
    }
}
