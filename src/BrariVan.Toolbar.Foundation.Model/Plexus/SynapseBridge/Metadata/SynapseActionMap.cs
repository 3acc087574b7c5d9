/*
 * Keeps a two-way map between Synapse action references and Plexus service-and-method pairs,
 * loaded from PlexusActionMap.xml in a metadata directory. The constructor reads the file once.
 * After that, file-change events are debounced by a one-shot 100 ms timer whose tick triggers a
 * full reread. Both dictionaries are replaced under _sync, which the two lookups also take, and
 * Updated fires after the lock is released when a load succeeds.
 */
using BrariVan.Synapse.Client;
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
    internal sealed class SynapseActionMap : IDisposable
    {
        private static readonly ILogger Log = LogManager.GetLogger<SynapseActionMap>();

        private const string ActionMapFileName = "PlexusActionMap.xml";
        
        public event Action Updated = () => { };

        private readonly string _applicationMapPath;
        private readonly FileSystemWatcher _watcher;
        private volatile System.Threading.Timer _reloadTimer;
        private readonly XmlSerializer _xmlSerializer = new XmlSerializer(typeof(ActionMapDto));

        private readonly object _sync = new object();
        private readonly object _timerLock = new object();

        private IReadOnlyDictionary<ActionReference, ActionMapItem> _synapseMap = new Dictionary<ActionReference, ActionMapItem>();
        /// <summary>
        /// Keyed by service and method name together; Tuple compares both strings by value, so the
        /// fresh tuple built in TryGetByPlexusName finds a match.
        /// </summary>
        private IReadOnlyDictionary<Tuple<string, string>, ActionMapItem> _plexusMap = new Dictionary<Tuple<string, string>, ActionMapItem>();

        public SynapseActionMap(string synapseMetadataDir)
        {
            _applicationMapPath = Path.Combine(synapseMetadataDir, ActionMapFileName);

            _watcher = new FileSystemWatcher(synapseMetadataDir)
            {
                EnableRaisingEvents = true,
                Filter = Path.GetFileName(_applicationMapPath),
                NotifyFilter = NotifyFilters.LastWrite
            };

            // Initial load; the Changed handler is attached only afterwards, and a failed load
            // leaves both maps empty.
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
                        // A pending timer absorbs further change events, so a burst of writes
                        // causes a single reload 100 ms after its first event.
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
                // Clearing before the reload lets a change that arrives mid-reload schedule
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
                Log.Info("Updating action map from {0}", _applicationMapPath);

                lock (_sync)
                {
                    using (var fileStream = new FileStream(
                        _applicationMapPath,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.ReadWrite))
                    {
                        var actions = (ActionMapDto) _xmlSerializer.Deserialize(fileStream);

                        // ToDictionary throws on a repeated key, sending the reload to the catch
                        // below, which logs it; whether two keys count as equal depends on
                        // ActionReference's own equality.
                        _synapseMap = actions.Actions.ToDictionary(
                            x => new ActionReference(x.SynapseName),
                            x => new ActionMapItem(
                                new ActionReference(x.SynapseName),
                                x.PlexusServiceName,
                                x.PlexusMethodName));

                        // Built only after _synapseMap has been replaced; a repeated
                        // service-and-method pair throws here and is logged, with the new Synapse
                        // map already in place.
                        _plexusMap = actions.Actions.ToDictionary(
                            x => new Tuple<string, string>(x.PlexusServiceName, x.PlexusMethodName),
                            x => new ActionMapItem(
                                new ActionReference(x.SynapseName),
                                x.PlexusServiceName,
                                x.PlexusMethodName));
                    }
                }
                    
                // Reached only when both maps were built, and raised outside _sync.
                Updated();
                    
                Log.Info("Updated action map from {0}", _applicationMapPath);
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception while reloading action map from {0}", _applicationMapPath);
            }
        }

        /// <summary>
        /// Both lookups block while a reload holds _sync, and otherwise read the current
        /// dictionaries.
        /// </summary>
        public bool TryGetBySynapseName(
            ActionReference actionReference,
            out ActionMapItem item)
        {
            lock (_sync)
            {
                return _synapseMap.TryGetValue(actionReference, out item);
            }
        }

        public bool TryGetByPlexusName(
            string plexusServiceName,
            string plexusMethodName,
            out ActionMapItem item)
        {
            lock (_sync)
            {
                return _plexusMap.TryGetValue(new Tuple<string, string>(plexusServiceName, plexusMethodName), out item);
            }
        }

        public void Dispose()
        {
            // Taken so disposal does not interleave with a change event or tick that is creating
            // or clearing the timer.
            lock (_timerLock)
            {
                _watcher?.Dispose();
                _reloadTimer?.Dispose();
            }
        }
    }
}
