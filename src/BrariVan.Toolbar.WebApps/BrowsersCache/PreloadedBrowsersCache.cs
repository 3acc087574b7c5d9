/*
 * Browser ids are queued as tasks, so a take can hand out a browser that is still loading, and the
 * caller awaits the task. The refill and close paths coordinate through _closeCount, which each
 * refill captures as a snapshot when it is scheduled, and through a lock on the queue itself.
 * Creation is limited by two counts, the queue length and the number of creations still running,
 * each compared with the cache size.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using Common.Logging;

namespace BrariVan.Toolbar.WebApps.BrowsersCache
{
    /// <summary>
    /// A queue of preloaded browser ids. Each take schedules a refill about five seconds later, up
    /// to the cache size; closing drops the refills scheduled before it.
    /// </summary>
    [ManualRegistration]
    internal sealed class PreloadedBrowsersCache : IPreloadedBrowsersCache
    {
        private static readonly ILog Log = LogManager.GetLogger<PreloadedBrowsersCache>();

        private readonly ConcurrentQueue<Task<int>> _cache = new ConcurrentQueue<Task<int>>();

        private readonly IdGenerator _idGenerator;
        private readonly IWebBrowserHost _host;
        private readonly string _preloadUrl;
        private readonly string _appKey;
        private readonly int _cacheSize;
        /// <summary>
        /// Changed only through Interlocked in CreateCachedBrowser; read without the lock in
        /// NeedToCreatePreCachedBrowsers.
        /// </summary>
        private volatile int _runningCreateCachedBrowserTaskCount;
        /// <summary>
        /// Generation number: each close raises it, and a refill that captured an older value
        /// stops.
        /// </summary>
        private volatile int _closeCount;

        public PreloadedBrowsersCache(IdGenerator idGenerator, IWebBrowserHost host, string preloadUrl, string appKey, int cacheSize)
        {
            _host = host;
            _idGenerator = idGenerator;
            _preloadUrl = preloadUrl;
            _appKey = appKey;
            _cacheSize = cacheSize;
        }

        public bool TryGetBrowserId(out Task<int> browserId)
        {
            // The snapshot is taken before scheduling, so a close during the five-second delay
            // cancels this refill.
            var closeCount = _closeCount;
            // A refill is scheduled on every call, hit or miss, so a miss also starts preloading.
            TaskHelper.ScheduleOnThreadPool(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(5));

                PreCacheBrowsers(closeCount);
            }).IgnoreAwait(Log, "Error on pre-caching browsers");

            // A dequeued task may still be running or may have faulted; the caller must await it
            // to get the id or the error.
            if (_cache.TryDequeue(out browserId))
            {
                Log.Debug($"Browser {browserId} with url {_preloadUrl} was taken from cache for {_appKey}.");

                return true;
            }

            return false;
        }

        public void CloseWebBrowsers()
        {
            // Taken under the refill lock, so a refill either queues before this and is closed
            // below, or sees the new count and queues nothing.
            lock (_cache)
            {
                _closeCount++;
            }

            // The queue is drained after the lock is released. Each task is closed in the
            // background without waiting for it.
            while (_cache.TryDequeue(out var webBrowser))
            {
                CloseWebBrowser(webBrowser).IgnoreAwait();
            }
        }

        private async Task CloseWebBrowser(Task<int> webBrowserTask)
        {
            Log.Debug($"Closing cached browser {_preloadUrl}.");
            try
            {
                // A faulted preload throws here and is logged by the catch below; nothing is
                // closed for it.
                var browserId = await webBrowserTask.ConfigureAwait(false);

                await _host.ForceCloseWebBrowser(browserId);

                Log.Debug($"Closed cached browser {_preloadUrl}.");
            }
            catch (Exception ex)
            {
                Log.Error($"An exception occurred while closing cached browser {_preloadUrl}", ex);
            }
        }

        private bool NeedToCreatePreCachedBrowsers()
        {
            // Example with cache size 2: one queued task and one running creation give 1 < 2 and 1
            // < 2, so another is added. Once two are queued, the loop stops. A queued task that is
            // still loading counts in both figures.
            return _cache.Count < _cacheSize && _runningCreateCachedBrowserTaskCount < _cacheSize;
        }

        private void PreCacheBrowsers(int closeCount)
        {
            // The outer check avoids taking the lock when nothing is needed. The inner check
            // repeats it because another refill may have queued a task in between.
            while (closeCount == _closeCount && NeedToCreatePreCachedBrowsers())
            {
                lock (_cache)
                {
                    if (closeCount == _closeCount && NeedToCreatePreCachedBrowsers())
                    {
                        // CreateCachedBrowser runs synchronously up to its first await, so the
                        // running count is already raised before Enqueue and before the next loop
                        // check.
                        _cache.Enqueue(CreateCachedBrowser());
                    }
                }
            }
        }

        private async Task<int> CreateCachedBrowser()
        {
            // This runs before the first await, so PreCacheBrowsers sees the raised count at once.
            Interlocked.Increment(ref _runningCreateCachedBrowserTaskCount);

            var browserId = _idGenerator.GetNextId();

            Log.Debug($"Creating cached browser id:{browserId} url:{_preloadUrl} appKey:{_appKey}.");
            try
            {
                await _host.PreloadWebBrowser(browserId, _preloadUrl, _appKey, CancellationToken.None);
                Log.Debug($"Created cached browser id:{browserId} url:{_preloadUrl} appKey:{_appKey}.");
                return browserId;
            }
            catch (Exception e)
            {
                Log.Error($"An exception occured while creating cached browser {browserId} {_preloadUrl}", e);
                // The failed task stays in the queue until it is taken.
                throw;
            }
            finally
            {
                Interlocked.Decrement(ref _runningCreateCachedBrowserTaskCount);
            }
        }
    }
}
