/*
 * Starts and stops heartbeat watching for individual messaging connections; the controller itself
 * is disposable.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Connection;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal interface IHeartbeatController : IDisposable
    {
        void StartWatch(IMessagingConnection connection);

        void StopWatch(IMessagingConnection connection);
    }
}
