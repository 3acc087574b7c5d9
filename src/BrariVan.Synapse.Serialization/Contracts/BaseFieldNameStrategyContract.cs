/*
 * Stub IFieldNameStrategy, excluded from coverage, whose explicit GetName and GetFieldName both
 * return null for any input, so no field gets a name through it.
 */
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Serialization.Implementation.Json;
using System.Diagnostics.CodeAnalysis;


namespace BrariVan.Synapse.Serialization.Contracts
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseFieldNameStrategyContract : IFieldNameStrategy
    {
        string IFieldNameStrategy.GetName(IField name)
        {
            return null;
        }

        string IFieldNameStrategy.GetFieldName(string value)
        {
            return null;
        }
    }
}
