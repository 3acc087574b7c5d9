using System;
using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    /// Contains set of metadata
    /// </summary>
    public interface IMetadataRepository : IEquatable<IMetadataRepository>
    {
        /// <summary>
        /// Enumerates all namespaces defined in metadata set
        /// </summary>
        /// <returns>List of all namespaces</returns>
        IEnumerable<INamespace> Namespaces { get; }
    }
}
