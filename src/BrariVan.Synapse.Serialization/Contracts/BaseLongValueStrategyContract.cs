/*
 * Stub ILongValueStrategy whose explicit Serialize returns null and whose Deserialize returns 0
 * for any input, so a value sent through both comes back as 0.
 */
using BrariVan.Synapse.Serialization.Container;
using BrariVan.Synapse.Serialization.Implementation.Json;
using System.Diagnostics.CodeAnalysis;


namespace BrariVan.Synapse.Serialization.Contracts
{
    internal abstract class BaseLongValueStrategyContract : ILongValueStrategy
    {
        object ILongValueStrategy.Serialize(long value)
        {
            return null;
        }

        long ILongValueStrategy.Deserialize(object value)
        {
            return default(long);
        }
    }
}
