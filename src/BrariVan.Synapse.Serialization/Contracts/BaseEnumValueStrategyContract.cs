/*
 * Stub IEnumValueStrategy, excluded from coverage. GetStringValue returns null for any value and
 * GetValue returns 0 for any name, so a value passed through both always comes back as 0. Both are
 * explicit interface members.
 */
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Serialization.Implementation.Json;
using System.Diagnostics.CodeAnalysis;


namespace BrariVan.Synapse.Serialization.Contracts
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseEnumValueStrategyContract : IEnumValueStrategy
    {
        string IEnumValueStrategy.GetStringValue(IEnumField field, IMetadataDictionary dictionary, int value)
        {
            return null;
        }

        int IEnumValueStrategy.GetValue(IEnumField field, IMetadataDictionary dictionary, string name)
        {
            return default(int);
        }
    }
}
