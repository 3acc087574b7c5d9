using BrariVan.Synapse.Model.References;
using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Attributes
{
    /// <summary>
    /// Limits access to namespace.
    /// </summary>
    public interface IPrivateNamespaceAttribute : INamespaceAttribute
    {
        /// <summary>
        /// List of references to the application, who has access to this namespace
        /// </summary>
        IEnumerable<IApplicationReference> Applications { get; }
    }
}
