/*
 * Converts DateTime values to an untyped representation and back, for the Json implementation.
 */
using System;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
    internal interface IDateTimeValueStrategy
    {
        object Serialize(DateTime value);
        DateTime Deserialize(object value);
    }
}
