/*
 * Exposes the current metadata dictionary and lets observers subscribe to dictionary updates.
 */
using System;
using BrariVan.Synapse.Model.Aggregation;

namespace BrariVan.Synapse.Messaging.Server.Model
{

    internal interface IMetadataModel : IDisposable, IObservable<IMetadataDictionary>
    {
        IMetadataDictionary Metadata { get; }
    }
}
