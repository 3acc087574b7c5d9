/*
 * Listens on an interop connection and exposes its lifecycle events as an observable, and also
 * inherits the Plexus lifecycle event stream.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse;
using Generated.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;

internal interface IInteropLifecycleEventListener : IPlexusAppLifecycleEventStreamProvider
{
    Task Listen(IInteropConnection interopConnection);
    IObservable<EventMessage1> SynapseLifecycleEventStream { get; }
}
