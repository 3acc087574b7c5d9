/*
 * Immutable holder bundling a version string, the service map and the metadata repository;
 * MetadataDictionary reads the repository's namespaces and the map's entries from it.
 */
namespace BrariVan.Synapse.Model.Aggregation {
    public sealed class MetadataSet : IMetadataSet {
        public MetadataSet(string version, IServiceMap serviceMap, IMetadataRepository metadataRepository) {
            Version = version;
            ServiceMap = serviceMap;
            MetadataRepository = metadataRepository;
        }

        public string Version { get; private set; }

        public IServiceMap ServiceMap { get; private set; }

        public IMetadataRepository MetadataRepository { get; private set; }
    }
}
