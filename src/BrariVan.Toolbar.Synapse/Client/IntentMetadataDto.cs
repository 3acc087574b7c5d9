/*
 * Pairs an intent name with its metadata as an XML string. Both values are stored as given, with
 * no checks.
 */
namespace BrariVan.Toolbar.Synapse.Client
{
    public class IntentMetadataDto
    {
        public IntentMetadataDto(string name, string metadataXml)
        {
            Name = name;
            MetadataXml = metadataXml;
        }

        public string Name { get; private set; }

        public string MetadataXml { get; private set; } 
    }
}
