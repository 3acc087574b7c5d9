using System;
using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    /// Map of services supported within Autobahn
    /// </summary>
    public interface IServiceMap : IEquatable<IServiceMap>
    {
        /// <summary>
        /// All <see cref="IServiceMapEntry"/>
        /// </summary>
        IEnumerable<IServiceMapEntry> Entries { get; }
    }
}
