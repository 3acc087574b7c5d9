/*
 * Maps instance ids between two interop sides, where Plexus ids are global::Plexus.UniqueId values
 * and Synapse ids are strings. The global:: qualifier resolves Plexus from the root namespace, so
 * a nested namespace of the same name cannot capture it. The lookups return app keys or instance
 * ids as strings. Register and Unregister add and drop proxy mappings in each direction, and both
 * unregister calls take only the Plexus id. BindPlexusInteropIdToInstanceId ties a Plexus id to a
 * string instance id.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface IInteropAppInstancesRepository
    {
        string GetAppKeyForSynapseInteropId(string synapseInteropAppInstanceId);
        string GetAppKeyForPlexusInteropId(global::Plexus.UniqueId plexusInteropAppInstanceId, string plexusInteropId);
        string GetAppInstanceIdForPlexusInteropId(global::Plexus.UniqueId plexusInteropAppInstanceId);
        string GetActualSynapseInstanceId(string initialSynapseInteropAppInstanceId, string appKey);
        void RegisterToolbarPLexusInteropInstanceId(global::Plexus.UniqueId plexusInteropAppInstanceId);

        void RegisterPlexusToSynapseProxyInstanceMapping(
            global::Plexus.UniqueId interopAppInstanceId,
            string proxyAppInstanceId);

        void RegisterSynapseToPlexusProxyInstanceMapping(
            global::Plexus.UniqueId proxyInteropAppInstanceId,
            string appInstanceId);

        void UnregisterSynapseToPlexusProxyInstanceMapping(global::Plexus.UniqueId proxyInteropAppInstanceId);
        void UnregisterPlexusToSynapseProxyInstanceMapping(global::Plexus.UniqueId proxyInteropAppInstanceId);
        void BindPlexusInteropIdToInstanceId(global::Plexus.UniqueId plexusInteropAppInstanceId, string appInstanceId);
    }
}
