using BrariVan.Synapse.Model.References;
using System.Collections.Generic;
using System;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    /// Service entry
    /// </summary>
    public interface IServiceMapEntry : IEquatable<IServiceMapEntry>
    {
        /// <summary>
        /// Reference to the service application
        /// </summary>
        IApplicationReference ApplicationReference { get; }

        /// <summary>
        /// Application type who provides actions
        /// </summary>
        ApplicationType ApplicationType { get; }

        /// <summary>
        /// List of the exported actions
        /// </summary>
        IEnumerable<IActionReference> ExportedActions { get; }

        /// <summary>
        /// List of the imported actions
        /// </summary>
        IEnumerable<IServiceActionEntry> ImportedActions { get; }
    }
}
