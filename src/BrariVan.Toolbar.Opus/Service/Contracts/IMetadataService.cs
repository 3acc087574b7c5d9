/*
 * Gives the current intents map, application map, metadata set and metadata dictionary. For each
 * of the first three it also exposes an IObserver through which new versions can be pushed.
 */
using System;
using BrariVan.Synapse.Model.Aggregation;

namespace BrariVan.Toolbar.Opus.Service.Contracts
{
  public interface IMetadataService
  {
    IObserver<IApplicationMap> ApplicationMapObserver { get; }
    IObserver<IIntentsMap> IntentsMapObserver { get; }
    IObserver<IMetadataSet> MetadataSetObserver { get; }

    IIntentsMap CurrentIntentsMap { get; }
    IApplicationMap CurrentApplicationMap { get; }
    IMetadataSet CurrentMetadataSet { get; }
    IMetadataDictionary CurrentMetadataDictionary { get; }
  }
}
