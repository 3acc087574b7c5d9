/*
 * Implements IServiceMap with a null Entries sequence and an Equals that returns false for every
 * other map.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Aggregation;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseServiceMapContract : IServiceMap
    {
        /// <summary>
        /// Entries is null, so the map holds no IServiceMapEntry values.
        /// </summary>
        IEnumerable<IServiceMapEntry> IServiceMap.Entries
        {
            get
            {
                return null;
            }
        }

        bool IEquatable<IServiceMap>.Equals(IServiceMap other)
        {
            return default(bool);
        }
    }
}
