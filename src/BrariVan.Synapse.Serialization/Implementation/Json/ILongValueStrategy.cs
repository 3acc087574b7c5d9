/*
 * Converts Int64 values to an untyped representation and back.
 */
using System;

namespace BrariVan.Synapse.Serialization.Implementation.Json
{
    internal interface ILongValueStrategy
    {
        object Serialize(Int64 value);
        Int64 Deserialize(object value);
    }
}
