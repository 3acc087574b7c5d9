using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.RemoteDiscovery;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.MultiMachine
{

    /// <summary>
    /// Transport between brokers on different machines, used for invocations and discovery status.
    /// </summary>
    internal interface IMultiMachineTransportFacade
    {
        IObservable<MultiMachineInvocationMessage> Invocations { get; }
        IObservable<IDiscoveryMessage> StatusUpdates { get; }

        /// <summary>
        /// The returned flag reports whether sending succeeded, so callers check it rather than
        /// catching exceptions.
        /// </summary>
        Task<bool> SendInvocation(IApplicationInstanceReference localSource,
            IApplicationInstanceReference remoteTarget, Guid id, byte[] bytes);

        /// <summary>
        /// Sends a broker targeted message.
        /// </summary>
        Task<bool> SendTargetedStatus(Guid remoteBrokerId, IDiscoveryMessage message);

        /// <summary>
        /// Broadcasts a message (only to brokers that have advertised their dispatch queue).
        /// </summary>
        Task<bool> BroadcastStatus(IDiscoveryMessage message);
    }
}
