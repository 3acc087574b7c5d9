/*
 * Maps the integer value of an enum field to a name and back, using the metadata dictionary for
 * that field.
 */
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
    internal interface IEnumValueStrategy
    {
        string GetStringValue(IEnumField field, IMetadataDictionary dictionary, int value);
        int GetValue(IEnumField field, IMetadataDictionary dictionary, string name);
    }
}
