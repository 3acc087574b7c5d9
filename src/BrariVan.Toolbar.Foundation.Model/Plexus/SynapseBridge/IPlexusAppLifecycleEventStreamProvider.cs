/*
 * Exposes Plexus application lifecycle events as an observable stream.
 */
using System;
using Generated.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge;

internal interface IPlexusAppLifecycleEventStreamProvider
{
    IObservable<AppLifecycleEvent> PlexusAppLifecycleEventStream { get; }
}
