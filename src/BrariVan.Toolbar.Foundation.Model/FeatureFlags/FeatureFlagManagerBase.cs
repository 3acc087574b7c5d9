/*
 * Loads boolean feature flags into an in-memory cache and answers flag lookups with a default
 * supplied by the caller. Initialize first asks the service client for flags, passing the cached
 * ETag and modified-since values. If no flags arrive, it falls back to local storage, and if that
 * also yields nothing it switches the shared toolbar context into safe mode. Initialization is
 * marked complete whatever the outcome, which releases GetFlagValueAsync callers and lets
 * GetFlagValue stop throwing. Later UpdateFeatureFlags calls refresh the cache and persist each
 * received response, and turn safe mode back off when this manager was the one that turned it on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using IToolbarContextWriter = BrariVan.Toolbar.Foundation.ToolbarContext.IToolbarContextWriter;

namespace BrariVan.Toolbar.Foundation.Model.FeatureFlags
{
  [ManualRegistration]
  class FeatureFlagManagerBase
  {
    private readonly IFeatureFlagServiceClientBase _featureFlagServiceClient;
    private readonly IToolbarContext _toolbarContext;
    private readonly IToolbarContextWriter _toolbarContextWriter;
    private readonly ILog Log;
    /// <summary>
    /// Completed once Initialize finishes, whether or not any flags were obtained; Initialized and
    /// the flag readers depend on it.
    /// </summary>
    private readonly TaskCompletionSource _initializationCompletionSource = new TaskCompletionSource();
    /// <summary>
    /// Set only when this manager itself switched safe mode on, so a later successful fetch turns
    /// off only the safe mode it started; nothing here clears it again.
    /// </summary>
    private bool _safeModeNotified;
    private readonly FeatureFlagsCache _featureFlagsCache = new FeatureFlagsCache();

    public FeatureFlagManagerBase(
      IFeatureFlagServiceClientBase featureFlagServiceClient,
      IToolbarContext toolbarContext,
      IToolbarContextWriter toolbarContextWriter,
      ILog log)
    {
      _featureFlagServiceClient = featureFlagServiceClient;
      _toolbarContext = toolbarContext;
      _toolbarContextWriter = toolbarContextWriter;
      Log = log;
    }

    public bool Initialized => _initializationCompletionSource.Task.IsCompleted;

    public async Task Initialize()
    {
      // Any result other than FlagReceived, including Timeout, leads to the local-storage
      // fallback.
      if (await UpdateFeatureFlagInternal() != SyncResponseResult.FlagReceived)
      {
        Log.Warn("Failed to update feature flags from server, try to load from local storage");
        var featureFlagResponse = await _featureFlagServiceClient.LoadFeatureFlagsFromLocalStorageSafe();
        if (featureFlagResponse == null)
        {
          Log.Error("Failed to get feature flags");
          // Skipped when safe mode is already on, which leaves _safeModeNotified false so this
          // manager will not later switch off safe mode it did not start.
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
      }

      // Runs on every path, so waiters are released even when the cache is still empty and every
      // lookup returns its default.
      TaskHelper.TryCompleteOnThreadPool(_initializationCompletionSource);
    }

    public async Task UpdateFeatureFlags()
    {
      await UpdateFeatureFlagInternal();
    }

    private async Task<SyncResponseResult> UpdateFeatureFlagInternal()
    {
      // The cached ETag and modified-since values come from the last response applied; both are
      // null before the first one.
      var featureFlagResponse = await _featureFlagServiceClient.GetFeatureFlags(_featureFlagsCache.LastModifiedSince, _featureFlagsCache.LastETag);
      if (featureFlagResponse.Result == SyncResponseResult.Timeout)
      {
        return featureFlagResponse.Result;
      }

      // Results other than Timeout and FlagReceived fall through here and leave the cache
      // untouched.
      if (featureFlagResponse.Result == SyncResponseResult.FlagReceived)
      {
        if (_safeModeNotified && _toolbarContext.IsToolbarSafeModeOn)
        {
          _toolbarContextWriter.NotifyToolbarSafeModeOff();
        }

        UpdateFeatureFlags(_featureFlagsCache, featureFlagResponse);
        await _featureFlagServiceClient.SaveFeatureFlagLocalStorage(featureFlagResponse);
      }

      return featureFlagResponse.Result;
    }

    private void UpdateFeatureFlags(FeatureFlagsCache featureFlagsCache, FeatureFlagResponse featureFlagResponse)
    {
      // The flag dictionary is replaced wholesale, not merged; a null dictionary makes every
      // lookup return its default.
      featureFlagsCache.Flags = featureFlagResponse.FeatureFlags;
      featureFlagsCache.LastETag = featureFlagResponse.ETag;
      featureFlagsCache.LastModifiedSince = featureFlagResponse.ModifiedSince;
    }

    public async Task<bool> GetFlagValueAsync(string flagName, bool defaultValue)
    {
      await _initializationCompletionSource.Task;

      return GetFlagValueInternal(flagName, defaultValue);
    }

    public bool GetFlagValue(string flagName, bool defaultValue)
    {
      if (!Initialized)
      {
        throw new InvalidOperationException("Feature flag manager not initialized");
      }

      return GetFlagValueInternal(flagName, defaultValue);
    }

    /// <summary>
    /// Reads the cache with no initialization check, so before Initialize finishes it returns the
    /// default unless an UpdateFeatureFlags call has already filled the cache.
    /// </summary>
    public bool GetFlagValueIfInitializedOrDefault(string flagName, bool defaultValue)
    {
      return GetFlagValueInternal(flagName, defaultValue);
    }

    private bool GetFlagValueInternal(string flagName, bool defaultValue)
    {
      // Example: with Flags {"A": false}, asking for "A" with default true returns false, and
      // asking for "B" with default true returns true.
      if (_featureFlagsCache.Flags != null && _featureFlagsCache.Flags.TryGetValue(flagName, out var value))
      {
        return value;
      }

      return defaultValue;
    }
  }

  class FeatureFlagsCache
  {
    public string LastETag { get; set; }
    public DateTimeOffset? LastModifiedSince { get; set; }
    public Dictionary<string, bool> Flags { get; set; }
  }
}
