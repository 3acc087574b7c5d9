/*
 * Reads and writes the MetadataRepository model, validating it against the schema string stored in
 * the project resources.
 */
namespace BrariVan.Synapse.Model.Xml.Serialization
{
    using BrariVan.Synapse.Model.Xml.MetadataRepository;
    using Properties;

    public class MetadataRepositorySerializer : BaseSerializer<MetadataRepository>
    {
        public MetadataRepositorySerializer()
            : base(Resources.MetadataRepositorySchema)
        {
        }
    }
}
