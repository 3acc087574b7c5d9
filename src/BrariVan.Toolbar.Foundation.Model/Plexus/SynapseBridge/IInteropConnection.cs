/*
 * A disposable interop connection that bundles a client repository, a bridge client and a proxy
 * repository. ConnectionClosedTask lets callers await its closing.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.Plexus.ClientRepository;
using BrariVan.Toolbar.Plexus;
using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;

internal interface IInteropConnection : IDisposable
{
    IPlexusClientRepository PlexusClientRepository { get; }
    ISynapseBridge1Client SynapseClient { get; }
    IProxyConnectionRepository ProxyConnectionRepository { get; }
    Task ConnectionClosedTask { get; }
}
