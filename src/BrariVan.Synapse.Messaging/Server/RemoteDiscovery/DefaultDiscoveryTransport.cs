using System;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Synapse.Messaging.Server.MultiMachine;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    /// <summary>
    /// The default transport plugin implementation.
    /// </summary>
    /// <seealso cref="IDiscoveryTransport" />
    internal sealed class DefaultDiscoveryTransport : IDiscoveryTransport
    {
        private static readonly ILog Log = LogManager.GetLogger<DefaultDiscoveryTransport>();

        private readonly IMultiMachineTransportFacade _transportFacade;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultDiscoveryTransport"/> class.
        /// </summary>
        /// <param name="transportFacade">The transport facade.</param>
        public DefaultDiscoveryTransport(IMultiMachineTransportFacade transportFacade)
        {
            _transportFacade = transportFacade;
        }

        /// <summary>
        /// Subscribes on the discovery messages.
        /// </summary>
        /// <returns>
        /// Asynchronous operation, which returns <see cref="T:System.IObservable`1" />.
        /// </returns>
        public Task<IObservable<IDiscoveryMessage>> Subscribe()
        {
            // Hands out the facade's stream right away; subscription happens later on the returned
            // observable.
            return Task.FromResult(_transportFacade.StatusUpdates);
        }

        /// <summary>
        /// Sends the remote broker.
        /// </summary>
        /// <param name="remoteBrokerId">The remote broker identifier.</param>
        /// <param name="message">The message.</param>
        /// <returns>
        /// <see cref="Task" />, representing asynchronous execution.
        /// </returns>
        public async Task Send(Guid remoteBrokerId, IDiscoveryMessage message)
        {
            Log.DebugFormat("Sending message {0} to {1}", message.MessageType, remoteBrokerId);

            // A false result only means the target broker is not connected, so it is logged as a
            // warning and not thrown.
            if (!await _transportFacade.SendTargetedStatus(remoteBrokerId, message))
            {
                Log.WarnFormat("Failed to send message {0} to {1} because the target broker is not connected to server", message.MessageType, remoteBrokerId);
            }
        }

        /// <summary>
        /// Broadcasts the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>
        /// <see cref="Task" />, representing asynchronous execution.
        /// </returns>
        public async Task Broadcast(IDiscoveryMessage message)
        {
            Log.TraceFormat("Broadcasting message {0}", message.MessageType);

            // A failed broadcast is logged at trace level only, since having no other broker
            // connected is normal.
            if (!await _transportFacade.BroadcastStatus(message))
            {
                Log.TraceFormat("Failed to broadcast message {0} because there are no other brokers connected to server", message.MessageType);
            }
        }
    }
}
