using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    /// Exposes all available Synapse components and the application keys registered for them.
    /// </summary>
    [ManualRegistration]
    internal sealed class SynapseApplicationMapProvider : ISynapseApplicationMapProvider
    {
        private readonly ISynapseConnection _connection;

        private readonly Lazy<IConnectableObservable<ISynapseApplicationMap>> _applicationMapUpdates;

        /// <summary>
        /// Initializes a new instance of the <see cref="SynapseApplicationMapProvider"/> class.
        /// </summary>
        /// <param name="connection">The synapse connection.</param>
        public SynapseApplicationMapProvider(ISynapseConnection connection)
        {
            _connection = connection;
            // ExecutionAndPublication ensures the stream is built and connected once even if
            // several threads read ApplicationMapUpdates at the same time, so only one upstream
            // subscription exists.
            _applicationMapUpdates = new Lazy<IConnectableObservable<ISynapseApplicationMap>>(
                SubscribeToApplicationMapUpdates,
                LazyThreadSafetyMode.ExecutionAndPublication);
        }

        /// <summary>
        /// Gets the application map updates.
        /// </summary>
        /// <value>
        /// The application map updates.
        /// </value>
        public IObservable<ISynapseApplicationMap> ApplicationMapUpdates => _applicationMapUpdates.Value;

        /// <summary>
        /// Subscribes to synapse app map stream and the converts to <see cref="ISynapseApplicationMap"/> objects.
        /// </summary>
        private IConnectableObservable<ISynapseApplicationMap> SubscribeToApplicationMapUpdates()
        {
            // Replay with a buffer of one keeps the latest map, so late subscribers receive the
            // current map immediately instead of waiting for the next update.
            var map = _connection.Client.Host1.GetApplicationMapStream1()
                .Select(x => new SynapseApplicationMap(x))
                .Replay(bufferSize: 1);

            // Connecting eagerly starts the upstream subscription on first access, independent of
            // subscribers, and it is never disconnected for the lifetime of this provider.
            map.Connect();

            return map;
        }
    }
}
