/*
 * Stub IDateTimeValueStrategy whose explicit members ignore their input: Serialize returns null,
 * and Deserialize returns default(DateTime), which is DateTime.MinValue.
 */
using System;


using BrariVan.Synapse.Serialization.Implementation.Json;
using System.Diagnostics.CodeAnalysis;


namespace BrariVan.Synapse.Serialization.Contracts
{
    internal abstract class BaseDateTimeValueStrategyContract : IDateTimeValueStrategy
    {
        object IDateTimeValueStrategy.Serialize(DateTime value) {
            return null;
        }

        DateTime IDateTimeValueStrategy.Deserialize(object value) {
            return default(DateTime);
        }
    }
}
