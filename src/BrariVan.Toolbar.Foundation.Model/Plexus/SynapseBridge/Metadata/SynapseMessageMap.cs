/*
 * Maintains a two-way lookup between Synapse message references and Plexus message names, read
 * from PlexusMessageMap.xml in a metadata directory. MetadataFactory parses each entry's
 * SynapseName string into a reference, and one MessageMapItem per entry goes into both
 * dictionaries. The file is read once in the constructor and again after each burst of change
 * events, which a one-shot 100 ms timer debounces. Reloads and lookups share the _sync lock, and
 * Updated fires after a successful reload.
 */
using BrariVan.Synapse.Model.References;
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
    internal sealed class SynapseMessageMap : IDisposable
    {
        private static readonly ILogger Log = LogManager.GetLogger<SynapseMessageMap>();

        private const string MessageMapFileName = "PlexusMessageMap.xml";
        
        public event Action Updated = () => { };

        private readonly string _messageMapPath;
        private readonly FileSystemWatcher _watcher;
        private volatile System.Threading.Timer _reloadTimer;
        private readonly XmlSerializer _xmlSerializer = new XmlSerializer(typeof(MessageMapDto));

        private readonly object _sync = new object();
        private readonly object _timerLock = new object();

        /// <summary>
        /// Each successful reload replaces both maps rather than mutating them.
        /// </summary>
        private Dictionary<IMessageReference, MessageMapItem> _synapseMap = new Dictionary<IMessageReference, MessageMapItem>();
        private Dictionary<string, MessageMapItem> _plexusMap = new Dictionary<string, MessageMapItem>();

        public SynapseMessageMap(string synapseMetadataDir)
        {
            _messageMapPath = Path.Combine(synapseMetadataDir, MessageMapFileName);

            _watcher = new FileSystemWatcher(synapseMetadataDir)
            {
                EnableRaisingEvents = true,
                Filter = Path.GetFileName(_messageMapPath),
                NotifyFilter = NotifyFilters.LastWrite
            };

            // First load, made before the Changed handler is attached; if the file is missing or
            // malformed, the error is logged and both maps stay empty.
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
                        // Only one timer at a time: events during the 100 ms wait are absorbed
                        // into the pending reload.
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
                // Cleared before reloading, so a write that lands during the reload schedules a
                // further one.
                _reloadTimer.Dispose();
                _reloadTimer = null;
            }

            OnMetadataChanged();
        }

        private void OnMetadataChanged()
        {
            try
            {
                Log.Info("Updating message map from {0}", _messageMapPath);

                lock (_sync)
                {
                    using (var fileStream = new FileStream(
                        _messageMapPath,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.ReadWrite))
                    {
                        var messages = (MessageMapDto) _xmlSerializer.Deserialize(fileStream);

                        // Built in locals and swapped in only after every entry has parsed, so one
                        // unparsable SynapseName fails the whole reload and the previous maps stay
                        // in use.
                        var synapseMap = new Dictionary<IMessageReference, MessageMapItem>();
                        var plexusMap = new Dictionary<string, MessageMapItem>();

                        foreach (var message in messages
                            .Messages
                            .Select(
                                x => new MessageMapItem(
                                    MetadataFactory.CreateMessageReferenceFromString(x.SynapseName),
                                    x.PlexusName)))
                        {
                            // Indexer assignment lets a repeated key take the later entry: two
                            // entries with PlexusName "Quote" leave the second in the Plexus map,
                            // while the Synapse map may still hold the first under its own key.
                            synapseMap[message.SynapseName] = message;
                            plexusMap[message.PlexusName] = message;
                        }

                        _synapseMap = synapseMap;
                        _plexusMap = plexusMap;
                    }
                }

                // Skipped when loading fails, because the exception jumps straight to the catch.
                Updated();
                    
                Log.Info("Updated message map from {0}", _messageMapPath);
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception while reloading message map from {0}", _messageMapPath);
            }
        }

        /// <summary>
        /// Lookups hold _sync, so they wait out a reload and then see the swapped-in maps.
        /// </summary>
        public bool TryGetBySynapseName(
            IMessageReference synapseMessageReference,
            out MessageMapItem item)
        {
            lock (_sync)
            {
                return _synapseMap.TryGetValue(synapseMessageReference, out item);
            }
        }

        public bool TryGetByPlexusName(
            string plexusMessageId,
            out MessageMapItem item)
        {
            lock (_sync)
            {
                return _plexusMap.TryGetValue(plexusMessageId, out item);
            }
        }

        public void Dispose()
        {
            // Under _timerLock so disposal cannot interleave with the timer being created or
            // cleared.
            lock (_timerLock)
            {
                _watcher?.Dispose();
                _reloadTimer?.Dispose();
            }
        }
    }
}
