/*
 * Maps connections between the two interop systems. It resolves proxies and connection descriptors
 * asynchronously in either direction, holds an ApplicationMap, and is disposable.
 */
using BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata;
using BrariVan.Synapse.Client;
using Plexus;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;

internal interface IProxyConnectionRepository : IDisposable
{
    ApplicationMap ApplicationMap { get; }
    /// <summary>
    /// Each resolve method takes an optional CancellationToken that defaults to none. Plexus-side
    /// lookups use UniqueId keys; the other side uses instance references or string ids.
    /// </summary>
    Task<PlexusToSynapseProxy> ResolvePlexusToSynapseProxyAsync(
        UniqueId connectionId,
        CancellationToken cancellationToken = default);
    Task<SynapseToPlexusProxy> ResolveSynapseToPlexusProxyAsync(
        ApplicationInstanceReference appInstanceReference,
        CancellationToken cancellationToken = default);
    Task<SynapseConnectionDescriptor> ResolveSynapseConnectionAsync(
        string appInstanceId,
        ApplicationReference appReference,
        CancellationToken cancellationToken = default);
    Task<PlexusConnectionDescriptor> ResolvePlexusConnectionAsync(
        UniqueId appInstanceId,
        string appId,
        CancellationToken cancellationToken = default);
}
