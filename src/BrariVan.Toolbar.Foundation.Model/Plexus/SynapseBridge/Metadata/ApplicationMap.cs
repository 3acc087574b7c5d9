/*
 * Loads an XML application list from a metadata directory into three lookup dictionaries and keeps
 * them current while the process runs. The constructor reads the file once. After that, each burst
 * of file-change events starts a single one-shot 100 ms timer, and its tick rereads the whole
 * file. Each reload rebuilds the dictionaries under _sync, the lock the lookup methods also take,
 * then raises Updated once the lock is released. A failed load is only logged and does not raise
 * Updated.
 */
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata.Xml;
using Plexus;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata
{
    internal sealed class ApplicationMap : IDisposable
    {
        private static readonly ILogger Log = LogManager.GetLogger<ApplicationMap>();

        private const string ApllicationMapFileName = "ApplicationMap.xml";
        
        /// <summary>
        /// Starts with an empty handler, so Updated() needs no null check, even during the
        /// constructor's first load when nobody has subscribed yet.
        /// </summary>
        public event Action Updated = () => { };

        private readonly string _applicationMapPath;
        private readonly FileSystemWatcher _watcher;
        /// <summary>
        /// Non-null only while a debounced reload is pending; created and cleared under _timerLock.
        /// </summary>
        private volatile System.Threading.Timer _reloadTimer;
        private readonly XmlSerializer _xmlSerializer = new XmlSerializer(typeof(ApplicationMapDto));

        private readonly object _sync = new object();
        private readonly object _timerLock = new object();

        /// <summary>
        /// Keyed by SynapseName, PlexusName and Name respectively; each reload replaces them
        /// wholesale rather than mutating them.
        /// </summary>
        private IReadOnlyDictionary<string, ApplicationDto> _synapseApps = new Dictionary<string, ApplicationDto>();
        private IReadOnlyDictionary<string, ApplicationDto> _plexusApps = new Dictionary<string, ApplicationDto>();
        private IReadOnlyDictionary<string, ApplicationDto> _apps = new Dictionary<string, ApplicationDto>();

        public ApplicationMap(string synapseMetadataDir)
        {
            _applicationMapPath = Path.Combine(synapseMetadataDir, ApllicationMapFileName);

            _watcher = new FileSystemWatcher(synapseMetadataDir)
            {
                EnableRaisingEvents = true,
                Filter = Path.GetFileName(_applicationMapPath),
                NotifyFilter = NotifyFilters.LastWrite
            };

            // The first load runs before the Changed handler is attached, so a write during it
            // triggers no reload; a missing or malformed file is logged and the maps stay empty.
            OnMetadataChanged();

            _watcher.Changed += OnFileChanged;
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (e.ChangeType == WatcherChangeTypes.Changed)
                {
                    Log.Debug("Metadata file changed: {0}", e.FullPath);

                    lock (_timerLock)
                    {
                        // Only the first event of a burst creates the timer, so three writes 20 ms
                        // apart cause one reload, 100 ms after the first.
                        if (_reloadTimer == null)
                        {
                            _reloadTimer = new System.Threading.Timer(
                                OnReloadTimerTick,
                                null,
                                TimeSpan.FromMilliseconds(100),
                                Timeout.InfiniteTimeSpan);
                        }
                    }    
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception,"Exception during handling file change event {0}", e.FullPath);
            }
        }

        private void OnReloadTimerTick(object state)
        {
            lock (_timerLock)
            {
                // Cleared before reloading, so a write that lands during the reload schedules
                // another one.
                _reloadTimer.Dispose();
                _reloadTimer = null;
            }

            OnMetadataChanged();
        }

        private void OnMetadataChanged()
        {
            try
            {
                Log.Info("Updating application map from {0}", _applicationMapPath);

                lock (_sync)
                {
                    using (var fileStream = new FileStream(
                        _applicationMapPath,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.ReadWrite))
                    {
                        var dto = ((ApplicationMapDto) _xmlSerializer.Deserialize(
                            fileStream))
                            .Applications
                            .Where(x => !string.IsNullOrEmpty(x.PlexusName))
                            .ToArray();

                        // GroupBy followed by First keeps the earliest entry in file order for a
                        // repeated key, where ToDictionary alone would throw; keys compare
                        // case-sensitively under the invariant culture.
                        _synapseApps = dto
                            .GroupBy(x => x.SynapseName)
                            .ToDictionary(
                                x => x.Key,
                                x => x.First(), StringComparer.InvariantCulture);

                        _plexusApps = dto
                            .GroupBy(x => x.PlexusName)
                            .ToDictionary(
                                x => x.Key,
                                x => x.First(), StringComparer.InvariantCulture);

                        // Unlike the two maps above, Name keys use the default ordinal comparer.
                        _apps = dto
                            .GroupBy(x => x.Name)
                            .ToDictionary(
                                x => x.Key,
                                x => x.First());
                    }
                }

                // Raised after _sync is released, so slow handlers do not hold up lookups on other
                // threads.
                Updated();

                Log.Info("Updated application map from {0}", _applicationMapPath);
            }
            catch (Exception e)
            {
                Log.Error(
                    e,
                    "Exception while updating application map from {0}",
                    _applicationMapPath);
            }
        }

        /// <summary>
        /// Each lookup waits on _sync while a reload is running, so it never reads a dictionary
        /// mid-rebuild.
        /// </summary>
        public bool TryGetMappingByAppKey(string appKey, out ApplicationDto mapping)
        {
            lock (_sync)
            {
                return _apps
                    .TryGetValue(appKey, out mapping);
            }
        }

        public bool TryMapBySynapseAppName(string synapseAppId, out ApplicationDto mapping)
        {
            lock (_sync)
            {
                return _synapseApps.TryGetValue(synapseAppId, out mapping);
            }
        }
        
        public bool TryMapByPlexusAppName(string plexusAppId, out ApplicationDto mapping)
        {
            lock (_sync)
            {
                return _plexusApps.TryGetValue(plexusAppId, out mapping);
            }
        }

        public void Dispose()
        {
            lock (_timerLock)
            {
                _watcher?.Dispose();
                _reloadTimer?.Dispose();
            }
        }
    }
}
