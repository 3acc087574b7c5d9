/*
 * Exposes a metadata dictionary built from MetadataRepository.xml and ServiceMap.xml in the
 * metadata directory. It starts from the provider's latest set, then replaces Current with a new
 * MetadataDictionary for each set the provider publishes.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using BrariVan.Synapse.Environment.Metadata;
using BrariVan.Synapse.Environment.Sandbox;
using BrariVan.Synapse.Model.Aggregation;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Metadata
{
    internal sealed class SynapseMetadataDictionaryProvider : IDisposable
    {
        private readonly IMetadataSetProvider _metadataSetProvider;
        private readonly IDisposable _subscription;

        public SynapseMetadataDictionaryProvider(
            string synapseMetadataDir)
        {
            _metadataSetProvider = new MetadataSetProvider(
                Path.Combine(synapseMetadataDir, "MetadataRepository.xml"),
                Path.Combine(synapseMetadataDir, "ServiceMap.xml"));

            Current = new MetadataDictionary(
                _metadataSetProvider.LatestMetadataSet);

            _subscription = _metadataSetProvider
                .Select(x => new MetadataDictionary(x))
                .Subscribe(dict => { Current = dict; });
        }

        public IMetadataDictionary Current { get; private set; }

        public void Dispose()
        {
            // The subscription is disposed first, so Current stops being replaced before the
            // provider itself is disposed.
            _subscription?.Dispose();
            _metadataSetProvider?.Dispose();
        }
    }
}
