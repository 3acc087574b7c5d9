using BrariVan.Synapse.Model.References;
using System.Collections.Generic;
using System;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    /// Service, which implements one or mode actions
    /// </summary>
    public interface IService : IEquatable<IService>
    {
        /// <summary>
        /// Reference to the service application
        /// </summary>
        IApplicationReference ApplicationReference { get; }

        /// <summary>
        /// Type of the service application
        /// </summary>
        ApplicationType ApplicationType { get; }

        #region Imported actions

        /// <summary>
        /// Actions imported as point actions
        /// </summary>
        IEnumerable<IServiceActionEntry> ImportedPointActions { get; }

        /// <summary>
        /// Actions imported as streaming actions
        /// </summary>
        IEnumerable<IServiceActionEntry> ImportedStreamingActions { get; }

        /// <summary>
        /// Enumerates all imported actions
        /// </summary>
        IEnumerable<IServiceActionEntry> ImportedActions { get; }

        #endregion //Imported actions

        #region Exported actions

        /// <summary>
        /// References to the actions exported as point subscriptions
        /// </summary>
        IEnumerable<IActionReference> ExportedPointActions { get; }

        /// <summary>
        /// References to the actions exported as streaming subscriptions
        /// </summary>
        IEnumerable<IActionReference> ExportedStreamingActions { get; }

        /// <summary>
        /// Enumerates references to all exported actions
        /// </summary>
        IEnumerable<IActionReference> ExportedActions { get; }

        #endregion //Exported actions
    }
}
