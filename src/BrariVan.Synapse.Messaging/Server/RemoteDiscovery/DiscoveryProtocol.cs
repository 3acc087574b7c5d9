/*
 * Sends this broker's discovery messages through a transport and keeps a recurring ping going.
 * Each message carries the local broker info read from the local broker map at send time. Every
 * update, connect and ping broadcast restarts a single 25-second timer in its finally block, so a
 * ping goes out after 25 seconds with no other broadcast, and that ping schedules the next one.
 * Broadcast failures are logged and swallowed, and a disconnect broadcast ends the cycle by
 * disposing the timeout manager.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Environment.Environment;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    internal sealed class DiscoveryProtocol : IDiscoveryProtocol
    {
        #region Fields

        private readonly TimeSpan _pingInterval = TimeSpan.FromSeconds(25);
        private readonly ILocalBrokerMap _localBrokerMap;
        private readonly IDiscoveryTransport _transport;
        private readonly ITimeoutManager _timeoutManager;
        /// <summary>
        /// Handle of the pending ping timer, swapped atomically in ScheduleNextPing so that one
        /// pending handle is kept.
        /// </summary>
        private IDisposable _nextPing;

        private static readonly ILog Log = LogManager.GetLogger<DiscoveryProtocol>();

        #endregion

        #region Constructors and Destructors

        public DiscoveryProtocol(ILocalBrokerMap localBrokerMap, IDiscoveryTransport transport, Func<ITimeoutManager> timeoutManagerFactory)
        {
            _localBrokerMap = localBrokerMap;
            _transport = transport;
            // The factory is called once; this instance owns the manager and disposes it in
            // BroadcastDisconnected.
            _timeoutManager = timeoutManagerFactory();
        }

        #endregion

        #region Public Methods and Operators

        public async Task<IObservable<IDiscoveryMessage>> Subscribe(Guid localBrokerId)
        {
            return await _transport.Subscribe();
        }

        public async Task BroadcastUpdated()
        {
            try
            {
                Log.InfoFormat("Broadcasting update");
                var message = new DiscoveryMessage(DiscoveryMessageType.Update, _localBrokerMap.LocalBrokerInfo);
                await BroadcastSafe(message);
            }
            finally
            {
                // Runs even if building the message throws, so the ping timer is restarted after
                // every update broadcast.
                ScheduleNextPing();
            }
        }

        public async Task BroadcastConnected()
        {
            try
            {
                Log.InfoFormat("Broadcasting connected");
                var message = new DiscoveryMessage(DiscoveryMessageType.Connected, _localBrokerMap.LocalBrokerInfo);
                await BroadcastSafe(message);
            }
            finally
            {
                ScheduleNextPing();
            }
        }

        public async Task BroadcastDisconnected()
        {
            try
            {
                Log.InfoFormat("Broadcasting self disconnect");
                var message = new DiscoveryMessage(DiscoveryMessageType.Disconnected, _localBrokerMap.LocalBrokerInfo);
                await BroadcastSafe(message);
            }
            finally
            {
                // Disposes rather than reschedules, so no further ping is set up after the
                // disconnect broadcast.
                _timeoutManager.Dispose();
            }
        }

        public async Task SendPing(Guid targetBrokerId)
        {
            Log.InfoFormat("Sending ping to {0}", targetBrokerId);
            var message = new DiscoveryMessage(DiscoveryMessageType.Ping, _localBrokerMap.LocalBrokerInfo);
            // Unlike the broadcasts, transport errors reach the caller here, and the ping timer is
            // not restarted.
            await _transport.Send(targetBrokerId, message);
        }

        #endregion

        #region Methods

        private async Task BroadcastSafe(IDiscoveryMessage message)
        {
            try
            {
                await _transport.Broadcast(message);
            }
            catch (System.Exception ex)
            {
                // The error is logged with the message type and not rethrown, so broadcast callers
                // complete normally even when the transport fails.
                Log.ErrorFormat("Exception while broadcasting {0}", ex, message.MessageType);
            }
        }

        private async Task BroadcastPing()
        {
            try
            {
                Log.InfoFormat("Broadcasting ping");
                var message = new DiscoveryMessage(DiscoveryMessageType.Ping, _localBrokerMap.LocalBrokerInfo);
                await BroadcastSafe(message);
            }
            finally
            {
                ScheduleNextPing();
            }
        }

        private void ScheduleNextPing()
        {
            Log.DebugFormat("Schedule next ping in {0}", _pingInterval);

            // The callback starts BroadcastPing without awaiting it; that method reschedules in
            // its finally block, which makes the ping repeat.
            var newPing = _timeoutManager.StartWatch<object>(_pingInterval, state => BroadcastPing().IgnoreAwait(Log, "Error on broadcasting ping"), null);
            // Exchange stores the new handle and returns the old one in a single step, so
            // concurrent callers each get a distinct previous handle to dispose.
            var prevPing = Interlocked.Exchange(ref _nextPing, newPing);
            if (prevPing != null)
            {
                Log.TraceFormat("Cancel previously scheduled ping");
                prevPing.Dispose();
            }
        }

        #endregion
    }
}
