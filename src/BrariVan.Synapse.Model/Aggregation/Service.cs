using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.References;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    ///     Represents a set of actions export and action import that define a services
    ///     location in the eco-scape.
    /// </summary>
    internal sealed class Service : IService
    {
       
        /// <summary>
        ///     Constructs an instance of <see cref="IService"/> with the supplied values.
        /// </summary>
        public Service(
            IApplicationReference applicationReference,
            ApplicationType applicationType,
            IEnumerable<IServiceActionEntry> importedActions,
            IEnumerable<IServiceActionEntry> importedPointActions,
            IEnumerable<IServiceActionEntry> importedStreamingActions,
            IEnumerable<IActionReference> exportedPointActions,
            IEnumerable<IActionReference> exportedStreamingActions
            )
        {
            // The sequences are kept by reference, so a lazy query passed in is evaluated again
            // every time equality or the hash code is computed.
            ApplicationReference = applicationReference;
            ApplicationType = applicationType;
            ImportedActions = importedActions;
            ImportedPointActions = importedPointActions;
            ImportedStreamingActions = importedStreamingActions;
            ExportedPointActions = exportedPointActions;
            ExportedStreamingActions = exportedStreamingActions;
        }

        /// <summary>
        /// ApplicationReference and ApplicationType play no part in equality or the hash code.
        /// </summary>
        public IApplicationReference ApplicationReference { get; private set; }
        public ApplicationType ApplicationType { get; private set; }
        
        /// <summary>
        ///     Gets the point in the namespace hierarchy where the service
        ///     imports a capability.
        /// </summary>
        public IEnumerable<IServiceActionEntry> ImportedPointActions { get; private set; }

        /// <summary>
        ///     Gets the point in the namespace hierarchy where the service
        ///     imports a capability.
        /// </summary>
        public IEnumerable<IServiceActionEntry> ImportedStreamingActions { get; private set; }

        /// <summary>
        ///     Gets the point in the namespace hierarchy where the service
        ///     imports a capability.
        /// </summary>
        public IEnumerable<IServiceActionEntry> ImportedActions { get; private set; }

        /// <summary>
        ///     Gets the exported action 
        /// </summary>
        public IEnumerable<IActionReference> ExportedPointActions { get; private set; }

        /// <summary>
        ///     Gets the exported action 
        /// </summary>
        public IEnumerable<IActionReference> ExportedStreamingActions { get; private set; }

        /// <summary>
        ///     Gets the list of exported actions as a combined list.
        /// </summary>
        public IEnumerable<IActionReference> ExportedActions
        {
           // Point and streaming exports are merged, so an action moved from point to streaming
           // leaves equality and the hash code unchanged.
           get { return ExportedPointActions.Concat(ExportedStreamingActions); }
        }

        /// <summary>
        ///     Gets the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Only the combined exports and ImportedActions feed the hash code, matching Equals;
            // ImportedPointActions and ImportedStreamingActions are left out of both and must be
            // added to both together if ever included.
            int hc = ExportedActions.GetHashCodeRegardlessOrder();
            hc = hc.Combine(ImportedActions.GetHashCodeRegardlessOrder());
            return hc;
        }
        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="other">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public bool Equals(IService other)
        {
            if (other == null)
                return false;
            // Exports are compared as IStrongReference, so the comparison uses that interface's
            // notion of equality rather than anything specific to IActionReference.
            if (ExportedActions.SequenceContentEquals<IStrongReference>(other.ExportedActions) == false)
                return false;
            return ImportedActions.SequenceContentEquals(other.ImportedActions);
        }
        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="obj">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as IService);
        }
    }
}
