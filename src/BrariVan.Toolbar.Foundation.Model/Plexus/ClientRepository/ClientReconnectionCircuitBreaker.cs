/*
 * Decides whether a client's reconnect loop should stop. It keeps a sliding five-minute window of
 * recent disconnect times and reports a break once five or more disconnects fall inside that
 * window.
 */
using System;
using System.Collections.Generic;
using Plexus;
using Plexus.Interop;
using LogManager = Plexus.LogManager;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository
{
    /// <summary>
    /// Holds state across calls, so one instance must be kept per client for the window to mean
    /// anything.
    /// </summary>
    internal class ClientReconnectionCircuitBreaker
    {
        private readonly Queue<DateTimeOffset> _lastDisconnectTimes = new Queue<DateTimeOffset>();
        
        private static readonly ILogger Log = LogManager.GetLogger<ClientReconnectionCircuitBreaker>();

        public bool ShouldBreak(DateTimeOffset connectionTime, TimeSpan connectionLifeSpan, IClient client)
        {
            // The disconnect moment is derived rather than passed in: a connection made at 10:00
            // that lived 30 seconds counts as a disconnect at 10:00:30.
            var disconnectTime = connectionTime + connectionLifeSpan;
            
            _lastDisconnectTimes.Enqueue(disconnectTime);
            // Eviction is measured from the newest disconnect and only checks the head of the
            // queue, so it relies on disconnects being reported in time order.
            while (_lastDisconnectTimes.Count > 0 && _lastDisconnectTimes.Peek() < disconnectTime - TimeSpan.FromMinutes(5))
            {
                _lastDisconnectTimes.Dequeue();
            }

            // Example: disconnects at 0:00, 1:00, 2:00, 3:00 and 4:00 leave five entries, so the
            // fifth call breaks. The queue is not cleared, so a sixth disconnect within the window
            // breaks again.
            if (_lastDisconnectTimes.Count >= 5)
            {
                Log.Warn($"Breaking circuit of reconnection for client {client.ApplicationId} because there were {_lastDisconnectTimes.Count} disconnects for last 5 minutes ({string.Join(", ", _lastDisconnectTimes)})");
                return true;
            }

            return false;
        }
    }
}
