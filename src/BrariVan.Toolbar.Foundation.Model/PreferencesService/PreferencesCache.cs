using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Synchronization;
using BrariVan.Toolbar.Foundation.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService
{
    // Purpose: change method does not throw when data state is incorrect.
    // It adds the change into an update queue and later all local updates are applied on top of the server state
    // Note: we may have uninitialized cache before preferences were loaded from the server. Normally it should be quite fast.
    // IPreferencesManagerLifecycle.TryInit() loads the data from the server and the cache must be available before that.
    public class PreferencesCache : IPreferencesCache
    {
        /// <summary>
        /// Recursion is allowed because public and private members take the lock again while it is
        /// already held, e.g. AddUpdate calls SetData and Recreate calls GetAllUpdates.
        /// </summary>
        private readonly ReaderWriterLockSlim _locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        private readonly IJObjectMerger _merger;
        private readonly IPreferenceUpdateBuilder _preferenceUpdateBuilder;
        
        // Full state is complete when it is filled with server data
        // Otherwise it contains data from local disk/loaded updates from the server or is just an empty state (updates applied)
        private volatile JObject _storage;
        
        private DateTimeOffset? _timestamp;
        private string _entityTag;
        private bool _isUnavailable;

        private readonly TaskCompletionSource _taskCompletionSource = new TaskCompletionSource();

        /// <summary>
        /// Queue of pending local updates in the order they were added; a replaced or removed entry
        /// stays in place with IsRemoved set until pruning.
        /// </summary>
        private List<IPreferenceUpdate> _updatesList = new List<IPreferenceUpdate>();
        /// <summary>
        /// Maps each key to the index of its newest update in the queue; those indexes stay valid
        /// only because entries are marked, not removed, between prunes.
        /// </summary>
        private readonly Dictionary<string, int> _updatesDictionary = new Dictionary<string, int>();

        public PreferencesCache(Func<IJObjectMerger> mergerFactory, IPreferenceUpdateBuilder preferenceUpdateBuilder)
        {
            _preferenceUpdateBuilder = preferenceUpdateBuilder;
            _merger = mergerFactory();
        }

        public Task Initialized => _taskCompletionSource.Task;

        public DateTimeOffset? Timestamp
        {
            get
            {
                using (_locker.GetReadLock())
                {
                    return _timestamp;
                }
            }
        }
        
        public string EntityTag
        {
            get
            {
                using (_locker.GetReadLock())
                {
                    return _entityTag;
                }
            }
        }

        public bool IsUnavailable
        {
            get
            {
                using (_locker.GetReadLock())
                {
                    return _isUnavailable;
                }
            }
        }

        public void AddUpdate(IPreferenceUpdate update)
        {
            using (_locker.GetWriteLock())
            {
                // local reads depend on full cache (initial state from the server + local updates applied)
                // cache initialization (file or the server) is required before the update issued
                SetData(update);

                if (_updatesDictionary.TryGetValue(update.Key, out var index))
                {
                    // local state contains some older update for this key - new update overrides it
                    var oldUpdate = _updatesList[index];
                    // At most one live update per key: the older one is folded into the new one,
                    // which keeps the new timestamp, and the old entry is marked removed.
                    update = MergeUpdates(oldUpdate, update);
                    RemoveUpdateAt(index);
                }

                _updatesList.Add(update);

                // always save the most recent update to local dictionary
                _updatesDictionary[update.Key] = _updatesList.Count - 1; // index of the most recent update
            }
        }

        private IPreferenceUpdate MergeUpdates(IPreferenceUpdate currentUpdate, IPreferenceUpdate newUpdate)
        {
            if (currentUpdate.Key != newUpdate.Key)
            {
                throw new InvalidOperationException("Trying to merge updates for different keys (" + newUpdate.Key + " to " + currentUpdate.Key + ")");
            }

            // The older data goes first so that values from the newer update win where both set
            // the same field.
            var mergedRoughObject = _merger.Merge(currentUpdate.ParsedData, newUpdate.ParsedData);
            var mergedUpdate = _preferenceUpdateBuilder.Build(newUpdate.Key, JsonConvert.SerializeObject(mergedRoughObject), newUpdate.Timestamp);

            return mergedUpdate;
        }

        public IPreferenceUpdate[] GetAllUpdates()
        {
            using (_locker.GetReadLock())
            {
                // removed updates stay in the list, marked as removed, until the queue is pruned
                // so they are filtered out before returning
                return _updatesList.Where(update => !update.IsRemoved).ToArray();
            }
        }

        public void Merge(JObject data, DateTimeOffset? timestamp, string entityTag)
        {
            using (_locker.GetWriteLock())
            {
                _timestamp = timestamp;
                _entityTag = entityTag;
                
                // A missing storage is treated as empty, so the first server response becomes the
                // whole state; queued local updates are not reapplied here, unlike Recreate.
                _storage = _merger.Merge(_storage ?? new JObject(), data);
                _isUnavailable = false;
            }

            // store to disk may be heavy on too large data and massive updates. Execute on TP not to block sending pings 
            TaskHelper.TryCompleteOnThreadPool(_taskCompletionSource);
        }
        
        public void Recreate(JObject data, DateTimeOffset? timestamp, string entityTag)
        {
            using (_locker.GetWriteLock())
            {
                _timestamp = timestamp;
                _entityTag = entityTag;
                _storage = data ?? new JObject();
            
                // Replacing the storage with server data would drop local changes not yet sent, so
                // every live queued update is applied again on top in queue order.
                foreach (var update in GetAllUpdates())
                {
                    _merger.ApplyUpdate(_storage, update);
                }

                _isUnavailable = false;
            }
            
            // store to disk may be heavy on too large data and massive updates. Execute on TP not to block sending pings 
            TaskHelper.TryCompleteOnThreadPool(_taskCompletionSource);
        }

        public string GetData(string key)
        {
            using (_locker.GetReadLock())
            {
                // The flag is read through the property, which re-enters the read lock already
                // held.
                if (IsUnavailable)
                {
                    throw new InvalidOperationException("Preferences service was not loaded. Unable to process operation");
                }

                return _merger.GetValueByKey(_storage, key);
            }
        }

        private void SetData(IPreferenceUpdate update)
        {
            using (_locker.GetWriteLock())
            {
                if (IsUnavailable)
                {
                    throw new InvalidOperationException("Preferences service was not loaded. Unable to process operation");
                }

                // The update is applied to the storage in place; a null storage before any load
                // reaches the merger as it stands.
                _merger.ApplyUpdate(_storage, update);
            }
        }

        public void SetUnavailable()
        {
            using (_locker.GetWriteLock())
            {
                _isUnavailable = true;
            }
            
            TaskHelper.TryCompleteOnThreadPool(_taskCompletionSource);
        }

        public IPreferenceUpdate[] ApplyLocalUpdates()
        {
            IPreferenceUpdate[] appliedUpdates;
            using (_locker.GetWriteLock())
            {
                appliedUpdates = GetAllUpdates();
                foreach (var update in appliedUpdates)
                {
                    // Reapplies every live queued update to the current storage and returns them.
                    SetData(update);
                }
            }

            return appliedUpdates;
        }

        #region Updates queue pruning

        // do not allow the queue to grow too big - the more there number of updates the slower updating cache operation may perform:
        // when _removedCount is high (which is ok by itself since get will work) it may affect the performance upon new updates
        // since updates are located by index (so removal will increment indexes for all subsequent items) => higher amount of local updates
        // will increment the time to apply the cache updates
        // 200 and 5% - are some random values that may be revised at scale
        

        // remove update from the queue, perform prune independently from how it was removed
        public void TryRemoveUpdate(IPreferenceUpdate localUpdate)
        {
            using (_locker.GetWriteLock())
            {
                // The reference check makes removal skip a key whose update was replaced after the
                // caller read it, so a newer unsent change is not dropped.
                if (_updatesDictionary.TryGetValue(localUpdate.Key, out var index) && _updatesList[index] == localUpdate)
                {
                    _updatesDictionary.Remove(localUpdate.Key);

                    RemoveUpdateAt(index);
                }
            }
        }
        
        private int _removedCount;
        
        // number of already removed items in the queue over which the pruning should start
        private static readonly decimal MinRemovedCountSizeToPrune = 200;
        
        // percent of down of removed items in the queue over which the pruning should start 
        private static readonly decimal RemovedRatioToPrune = 0.05m;

        private void RemoveUpdateAt(int index)
        {
            _updatesList[index].IsRemoved = true; // for dictionary access without the knowledge of _updatesList content
            _removedCount++;

            PruneQueueIfNeeded();
        }

        private void PruneQueueIfNeeded()
        {
            // Prunes only with at least 200 entries and more than 5% of them removed, e.g. with
            // 1000 entries pruning starts at 51 removed ones.
            if (_updatesList.Count < MinRemovedCountSizeToPrune || _removedCount <= _updatesList.Count * RemovedRatioToPrune)
            {
                // minimum size or ratio were not exceeded - always prefer lock read to prevent eager locking
                return;
            }

            using (_locker.GetWriteLock())
            {
                if (_updatesList.Count < MinRemovedCountSizeToPrune || _removedCount <= _updatesList.Count * RemovedRatioToPrune)
                {
                    return;
                }

                PruneQueue();
            }
        }

        private void PruneQueue()
        {
            // Rebuilds the list and every dictionary index together; the two must change at once
            // or the index map points at wrong entries.
            _updatesList = _updatesList.Where(update => !update.IsRemoved).ToList();
            _updatesDictionary.Clear();
            
            for (var i = 0; i < _updatesList.Count; i++)
            {
                _updatesDictionary[_updatesList[i].Key] = i;
            }

            _removedCount = 0;
        }
        #endregion
        
        // for internal usage only
        public JObject FullState => _storage;
    }
}
