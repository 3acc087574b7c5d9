/*
 * Converts a field to its serialized name, and maps a name string back to a string.
 */
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
    internal interface IFieldNameStrategy
    {
        string GetName(IField name);
        string GetFieldName(string value);
    }
}
