/*
 * Caches What's New entries per app key and starts one shared background request per batch of keys
 * not yet requested. Each request searches the service, marks entries as read using the cached set
 * of read ids, then stores them grouped by app key. Entries with no app key are filed under the
 * platform key. All shared state is guarded by _cacheLock, but awaits happen outside it.
 * ResetCache clears both caches and cancels the token used by requests in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.WhatsNew;
using BrariVan.Toolbar.Foundation.Model.Plexus;
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.WhatsNew
{
  [ManualRegistration]
  internal class WhatsNewRepository : IWhatsNewRepository
  {
    private readonly IWhatsNewServiceClient _whatsNewServiceClient;
    private readonly IPandoraAvailabilityChecker _pandoraAvailabilityChecker;
    private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<WhatsNewRepository>();
    private const string PlatformKey = "TBNG";

    /// <summary>
    /// Read ids are fetched lazily and shared by every load until ResetCache drops them; a failed fetch is retried.
    /// </summary>
    private Task<Guid[]> ReadStatusCache
    {
      get
      {
        lock (_cacheLock)
        {
          if (_readStatusCache == null || _readStatusCache.IsFaulted || _readStatusCache.IsCanceled)
          {
            _readStatusCache = _whatsNewServiceClient.GetReadEntries(_cancellationTokenSource.Token);
          }
          return _readStatusCache!;
        }
      }
    }
    private Task<Guid[]> _readStatusCache;
    /// <summary>
    /// Maps each requested app key to the task loading it, and several keys share one task. A key's
    /// presence means it was already requested, even if its task finished with no entries.
    /// </summary>
    private readonly Dictionary<string, Task> _taskCache = new Dictionary<string, Task>();
    /// <summary>
    /// Filled only when a request completes. A key with no entries has no item here, so CollectData
    /// simply returns nothing for it.
    /// </summary>
    private readonly Dictionary<string, IWhatsNewEntry[]> _entriesByAppKeys = new Dictionary<string, IWhatsNewEntry[]>();
    private readonly object _cacheLock = new object();
    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    public WhatsNewRepository(IWhatsNewServiceClient whatsNewServiceClient, IPandoraAvailabilityChecker pandoraAvailabilityChecker)
    {
      _whatsNewServiceClient = whatsNewServiceClient;
      _pandoraAvailabilityChecker = pandoraAvailabilityChecker;
    }

    public void ResetCache()
    {
      Log.Info("Resetting What's New Cache");
      lock (_cacheLock)
      {
        // With both caches empty, the next GetWhatsNew or preload requests every key again.
        _taskCache.Clear();
        _entriesByAppKeys.Clear();
        if (_readStatusCache != null!)
        {
          TaskHelper.IgnoreAwait(_readStatusCache);
          _readStatusCache = null!;
        }
        // The old token is cancelled so requests started before the reset see cancellation, and
        // later loads get a fresh source.
        _cancellationTokenSource.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
      }
    }

    public async Task<IWhatsNewEntry[]> GetWhatsNew(string[] appKeys)
    {
      // For example, ["x"] becomes ["x","TBNG","Pandora"] when Pandora is available. Union keeps
      // "TBNG" once if the caller already passed it.
      appKeys = await ExtendWithPlatform(appKeys);
      Task[] tasks;
      lock (_cacheLock)
      {
        StartLoadingData(appKeys);

        // The tasks are captured under the lock but awaited after it, because C# does not allow
        // await inside a lock.
        tasks = _taskCache.Where(t => appKeys.Contains(t.Key)).Select(t => t.Value).ToArray();
      }

      try
      {
        await Task.WhenAll(tasks);
      }
      catch (Exception e)
      {
        Log.Warn($"Some tasks failed during request What's New for appKeys: {string.Join(", ", appKeys)}", e);
        // Faulted or cancelled tasks are dropped so the next call requests those keys again. Data
        // from tasks that succeeded is still returned below.
        RemoveFaultedTasks(appKeys);
      }

      return CollectData(appKeys);
    }

    private void RemoveFaultedTasks(string[] appKeys)
    {
      lock (_cacheLock)
      {
        foreach (var appKey in appKeys)
        {
          // All keys that shared one failed task are removed together, because each of them points
          // to that same task.
          if (_taskCache.TryGetValue(appKey, out var task))
          {
            if (task.IsCanceled || task.IsFaulted)
            {
              _taskCache.Remove(appKey);
            }
          }
        }
      }
    }

    public void PrerequestData(string[] appKeys)
    {
      // Nothing waits for this preload. Loading starts once the platform keys are known, and
      // TaskHelper.IgnoreAwait receives the log and message.
      TaskHelper.IgnoreAwait(ExtendWithPlatform(appKeys).ContinueWith(async keys =>
      {
        var extendedKeys = await keys;
        lock (_cacheLock)
        {
          StartLoadingData(extendedKeys);
        }
      }), Log,"Error while preloading What's New");
    }

    public async Task<bool> MarkAsRead(Guid[] ids)
    {
      lock (_cacheLock)
      {
        // Cached entries are flagged at once so later reads show them as read, before the service
        // call below finishes.
        var readEntries = _entriesByAppKeys.Values.SelectMany(entries => entries)
          .Where(entry => ids.Contains(entry.Id));

        foreach (var entry in readEntries)
        {
          entry.HasRead = true;
        }
      }

      return await _whatsNewServiceClient.MarkAsRead(ids);
    }

    public async Task<string> GetImageBase64(Guid id)
    {
      return await _whatsNewServiceClient.GetWhatsNewImageBase64(id);
    }

    /// <summary>
    /// Callers must hold _cacheLock. For example, with "x" cached and ["x","y","TBNG"] requested,
    /// one task loads ["y","TBNG"] and both keys point to it.
    /// </summary>
    private void StartLoadingData(string[] appKeys)
    {
      var existingKeys = _taskCache.Keys.ToArray();
      var keysToRequest = appKeys.ToHashSet();
      keysToRequest.ExceptWith(existingKeys);
      var keysArray = keysToRequest.ToArray();
      if (keysArray.Any())
      {
        // The token is captured now, so a later ResetCache cancels this batch but not batches
        // started after it.
        CancellationToken cancellationToken = _cancellationTokenSource.Token;
        var task = TaskHelper.ScheduleOnThreadPool(()=>RequestData(keysArray, cancellationToken), cancellationToken);
          
        TaskHelper.IgnoreAwait(task); 
        foreach (var id in keysArray)
        {
          _taskCache.Add(id, task);
        }
      }
    }

    private async Task RequestData(string[] appKeys, CancellationToken cancellationToken)
    {
      var whatsNewItems = await _whatsNewServiceClient.SearchWhatsNew(appKeys, cancellationToken);
      // Read ids are fetched once and shared by all batches, and they are awaited only after the
      // search returns.
      var readIds = (await ReadStatusCache).ToHashSet();
      foreach (var e in whatsNewItems)
      {
        e.HasRead = readIds.Contains(e.Id);
      }
      // A null AppKey is grouped under PlatformKey. Each group replaces any earlier entries stored
      // for that key.
      var keyNotation = whatsNewItems.GroupBy(e => e.AppKey ?? PlatformKey);
      lock (_cacheLock)
      {
        foreach (var group in keyNotation)
        {
          _entriesByAppKeys[group.Key] = group.ToArray();
        }
      }
    }

    private IWhatsNewEntry[] CollectData(string[] appKeys)
    {
      lock (_cacheLock)
      {
        return _entriesByAppKeys.Where(t => appKeys.Contains(t.Key)).SelectMany(t => t.Value).ToArray();
      }
    }

    private async Task<string[]> ExtendWithPlatform(string[] appKeys)
    {
      var platformKeys = new List<string>
      {
        PlatformKey,
      };
      if (await _pandoraAvailabilityChecker.IsPandoraAvailable())
      {
        platformKeys.Add("Pandora");
      }
      return appKeys.Union(platformKeys).ToArray();
    }
  }
}
