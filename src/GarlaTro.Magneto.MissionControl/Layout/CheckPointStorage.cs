/*
 * Keeps component layout snapshots ("check points") in memory, grouped by application instance. An
 * outer map links each check point id to its application instance id, and a nested store per
 * instance holds the layouts under a fresh GUID along with the order they were created in.
 * Creating a check point fills both levels. Lookup and removal go through the id-to-instance map
 * first, and an instance's store is dropped once its last check point is removed. The outer maps
 * are guarded by locking _storages, and each nested store by locking its own _components; where
 * both are held, the outer lock is taken first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Common;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;

namespace GarlaTro.Magneto.MissionControl.Layout
{
    internal sealed class CheckPointStorage : ICheckPointStorage
    {
        private static readonly ILog Logger = LogManager.GetLogger<CheckPointStorage>();

        /// <summary>
        /// Maps each check point id to the application instance that owns it; read and written only
        /// under the lock on _storages.
        /// </summary>
        private readonly Dictionary<string, string> _checkPointsToApplications;
        /// <summary>
        /// Per-instance stores keyed by application instance id; an entry is added with an
        /// instance's first check point and removed when that store becomes empty.
        /// </summary>
        private readonly Dictionary<string, ApplicationInstanceCheckpointStorage> _storages;

        public CheckPointStorage()
        {
            _checkPointsToApplications = new Dictionary<string, string>();
            _storages = new Dictionary<string, ApplicationInstanceCheckpointStorage>();
        }

        public void RemoveCheckPoint(string checkPointId)
        {
            Guard.ArgumentIsNotNull(checkPointId, nameof(checkPointId));

            // Resolving the store first means an unknown id throws InvalidOperationException
            // before anything is changed.
            var storage = GetStorage(checkPointId);

            lock (_storages)
            {
                _checkPointsToApplications.Remove(checkPointId);
            }

            // Removes both the layouts and the id's place in the creation order of that instance.
            storage.RemoveCheckPoint(checkPointId);

            lock (_storages)
            {
                // Dropping the empty store keeps GetLatestCheckPointComponents from walking it; a
                // later CreateCheckPoint for the same instance starts a new store.
                if (storage.IsEmpty)
                {
                    _storages.Remove(storage.ApplicationInstanceId);
                }
            }

            Logger.InfoFormat("Mission control removed check point {0}.", checkPointId);
        }

        public string CreateCheckPoint(string applicationInstanceId, MissionControlComponentLayout[] components)
        {
            Guard.ArgumentIsNotNull(components, nameof(components));
            Guard.ArgumentIsNotNull(applicationInstanceId, nameof(applicationInstanceId));

            ApplicationInstanceCheckpointStorage storage;
            string checkPointId;
            lock (_storages)
            {
                // The first check point for an instance creates its store.
                if (!_storages.TryGetValue(applicationInstanceId, out storage))
                {
                    storage = new ApplicationInstanceCheckpointStorage(applicationInstanceId);
                    _storages.Add(applicationInstanceId, storage);
                }

                // Runs under the outer lock, so a storage cannot be dropped as empty while it is
                // receiving a check point; the outer lock is always taken before the inner one.
                checkPointId = storage.CreateCheckPoint(components);
            }

            lock (_storages)
            {
                // Only once this mapping exists can GetCheckPointComponents and RemoveCheckPoint
                // find the new id.
                _checkPointsToApplications[checkPointId] = applicationInstanceId;
            }

            Logger.InfoFormat("Mission control created a check point {0} for application bundle {1}.", checkPointId,
                applicationInstanceId);

            return checkPointId;
        }

        public IEnumerable<MissionControlComponentLayout> GetCheckPointComponents(string checkPointId)
        {
            Guard.ArgumentIsNotNull(checkPointId, nameof(checkPointId));

            var storage = GetStorage(checkPointId);

            Logger.InfoFormat("Mission control gets check point components {0}.", checkPointId);

            return storage.GetCheckPoint(checkPointId);
        }


        /// <summary>
        /// Gathers, for each instance, the layouts of its newest remaining check point. For
        /// example, instance A with c1 then c2 and instance B with c3 yields c2's components
        /// followed by c3's, in the dictionary's order of instances.
        /// </summary>
        public IList<MissionControlComponentLayout> GetLatestCheckPointComponents()
        {
            var components = new List<MissionControlComponentLayout>();
            lock (_storages)
            {
                foreach (var storage in _storages.Values)
                {
                    components.AddRange(storage.GetLatestCheckPoint());
                }
            }

            Logger.InfoFormat("Mission control got latest check point components {0}.", components.Count);
            return components;
        }

        /// <summary>
        /// Looks up in two steps, from check point id to instance id and then to store; a miss at
        /// either step throws InvalidOperationException.
        /// </summary>
        private ApplicationInstanceCheckpointStorage GetStorage(string checkPointId)
        {
            ApplicationInstanceCheckpointStorage result;

            lock (_storages)
            {
                string applicationInstanceId;
                if (!_checkPointsToApplications.TryGetValue(checkPointId, out applicationInstanceId)
                    || !_storages.TryGetValue(applicationInstanceId, out result))
                {
                    throw new InvalidOperationException(string.Format("There is no check point {0}.", checkPointId));
                }
            }

            return result;
        }

        /// <summary>
        /// Holds one application instance's check points; its lock on _components guards both of
        /// its collections.
        /// </summary>
        private sealed class ApplicationInstanceCheckpointStorage
        {
            private readonly string _applicationInstanceId;

            /// <summary>
            /// Check point ids in creation order, newest last.
            /// </summary>
            private readonly List<string> _latestCheckPoints = new List<string>();
            private readonly Dictionary<string, MissionControlComponentLayout[]> _components = new Dictionary<string, MissionControlComponentLayout[]>();

            public ApplicationInstanceCheckpointStorage(string applicationInstanceId)
            {
                _applicationInstanceId = applicationInstanceId;
            }

            public bool IsEmpty
            {
                get
                {
                    lock (_components)
                    {
                        return _components.Count == 0;
                    }
                }
            }

            public string ApplicationInstanceId => _applicationInstanceId;

            public IEnumerable<MissionControlComponentLayout> GetLatestCheckPoint()
            {
                lock (_components)
                {
                    // Walks backwards from the newest id and returns the first one still present.
                    // With no check points, the loop does not run and an empty sequence is
                    // returned.
                    for (var i = _latestCheckPoints.Count - 1; i >= 0; i--)
                    {
                        var checkPointId = _latestCheckPoints[i];
                        
                        MissionControlComponentLayout[] components;
                        if (_components.TryGetValue(checkPointId, out components))
                        {
                            return components;
                        }
                    }
                }

                return Enumerable.Empty<MissionControlComponentLayout>();
            }

            public IEnumerable<MissionControlComponentLayout> GetCheckPoint(string checkPointId)
            {
                lock (_components)
                {
                    // Returns the stored array itself; an id not held here makes the dictionary
                    // indexer throw KeyNotFoundException.
                    return _components[checkPointId];
                }
            }

            public string CreateCheckPoint(MissionControlComponentLayout[] components)
            {
                // The id is generated outside the lock, since it needs no shared state.
                var checkPointId = Guid.NewGuid().ToString();
                lock (_components)
                {
                    _components[checkPointId] = components;
                    _latestCheckPoints.Add(checkPointId);
                }

                return checkPointId;
            }

            public void RemoveCheckPoint(string checkPointId)
            {
                lock (_components)
                {
                    _components.Remove(checkPointId);
                    // List.Remove scans linearly through this instance's check point ids.
                    _latestCheckPoints.Remove(checkPointId);
                }
            }
        }
    }
}
