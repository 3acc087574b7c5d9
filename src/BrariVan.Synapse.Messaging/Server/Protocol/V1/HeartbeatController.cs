/*
 * Sends heartbeat messages to idle connections that require them. A non-overlapping timer started
 * in the constructor fires every heartbeat interval and walks the watched set. StartWatch and
 * StopWatch add and remove connections, and the callback itself drops connections it finds
 * disconnected. Disposing stops the timer but leaves the set as it is.
 */
using System;
using System.Collections.Concurrent;
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Timers;
using Common.Logging;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal sealed class HeartbeatController : IHeartbeatController
    {
        private static readonly ILog Log = LogManager.GetLogger<HeartbeatController>();

        private readonly IDisposable _timer;
        private readonly ITimeService _timeService;
        private readonly long _heartbeatIntervalMs;
        /// <summary>
        /// Used as a set: each connection is both key and value, which gives thread-safe add and
        /// remove between callers and the timer thread.
        /// </summary>
        private readonly ConcurrentDictionary<IMessagingConnection, IMessagingConnection> _connections = new ConcurrentDictionary<IMessagingConnection, IMessagingConnection>();

        public HeartbeatController(ITimeService timeService, long heartbeatIntervalMs)
        {
            this._timeService = timeService;
            this._heartbeatIntervalMs = heartbeatIntervalMs;
            _timer = _timeService.StartNonOverlappingTimer(TimerCallback, heartbeatIntervalMs, heartbeatIntervalMs);
        }

        public void StartWatch(IMessagingConnection connection)
        {
            // Connections that do not require heartbeats are never added, and StopWatch ignores
            // them the same way.
            if (!connection.HeartbeatRequired)
            {
                return;
            }

            if (_connections.TryAdd(connection, connection))
            {
                Log.InfoFormat("Started watching {0}", connection);
            }
            else
            {
                Log.WarnFormat("Failed to add connection {0} to watchlist because it is already watched", connection);
            }
        }

        public void StopWatch(IMessagingConnection connection)
        {
            if (!connection.HeartbeatRequired)
            {
                return;
            }

            IMessagingConnection removed;
            if (_connections.TryRemove(connection, out removed))
            {
                Log.InfoFormat("Stopped watching {0}", connection);
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }

        // One of the timer threads
        private void TimerCallback()
        {
            try
            {
                var currentTime = _timeService.UtcNow;
                // Keys returns a snapshot, so StopWatch calls made during the loop do not disturb
                // the iteration.
                foreach (var connection in _connections.Keys)
                {
                    try
                    {
                        if (!connection.IsConnected)
                        {
                            StopWatch(connection);
                            continue;
                        }

                        // A connection is skipped while it has queued outgoing messages or has
                        // sent anything within the interval. Example with a 5000 ms interval and
                        // ticks at 5 s and 10 s: a message sent at 0.5 s gives 4.5 s elapsed at
                        // the first tick, so nothing is sent, and 9.5 s at the second, so a
                        // heartbeat goes out.
                        if (connection.QueuedMessagesCount > 0 || currentTime.Subtract(connection.LastMessageSentTime).TotalMilliseconds < _heartbeatIntervalMs)
                        {
                            continue;
                        }

                        var bytes = new HeartbeatMessage{ Epoch = DateTime.UtcNow.Ticks }.Convert(Guid.NewGuid());
                        Log.TraceFormat("Sending heartbeat to {0}", connection);
                        connection.SendMessage(bytes);
                    }
                    catch(System.Exception ex)
                    {
                        // Errors are caught per connection, so one failing send does not stop
                        // heartbeats to the rest.
                        Log.ErrorFormat("Exception while sending heartbeat message to {0}", ex, connection);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.ErrorFormat("Exception in heartbeat timer callback", ex);
            }
        }
    }
}
