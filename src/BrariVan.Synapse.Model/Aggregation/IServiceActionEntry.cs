using BrariVan.Synapse.Model.References;
using System.Collections.Generic;
using System;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    /// Application imports actions from a service application
    /// </summary>
    public interface IServiceActionEntry : IEquatable<IServiceActionEntry>
    {
        /// <summary>
        /// Service application
        /// </summary>
        IApplicationReference Application { get; }

        /// <summary>
        /// List of references to the imported actions
        /// </summary>
        IEnumerable<IActionReference> Actions { get; }
    }
}
