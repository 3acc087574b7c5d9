/*
 * Picks the transport connection that links a local source instance to a remote target instance.
 */
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Transport;

namespace BrariVan.Synapse.Messaging.Server.MultiMachine
{
    public interface IMultiMachineConnectionRouter
    {
        IConnection ResolveConnection(IApplicationInstanceReference localSource, IApplicationInstanceReference remoteTarget);
    }
}
