/*
 * Exposes the interop configuration as an application-map stream, an intents-map stream and a
 * metadata set provider, and is disposable.
 */
using System;

using BrariVan.Synapse.Environment.Metadata;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Synapse.Host.Configuration
{
    interface IInteropConfigurationProvider : IDisposable
    {
        IObservable<IApplicationMap> ApplicationMapSource { get; }
        IMetadataSetProvider MetadataSetSource { get; }
        IObservable<IIntentsMap> IntentsMapSource { get; }
    }
}
