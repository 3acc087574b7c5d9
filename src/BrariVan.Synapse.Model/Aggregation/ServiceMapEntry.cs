using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    ///     Defines a mappind between a service and its imported and exported contracts.
    /// </summary>
    public sealed class ServiceMapEntry : IServiceMapEntry
    {
        /// <summary>
        ///     Constructs an instance of <see cref="IServiceMapEntry"/> with the
        ///     supplied values.
        /// </summary>
        public ServiceMapEntry(
            IApplicationReference applicationReference,
            ApplicationType applicationType,
            IEnumerable<IActionReference> exportedActions,
            IEnumerable<IServiceActionEntry> importedActions)
        {
            // None of the values are checked; ApplicationReference and both sequences must be
            // non-null for Equals and GetHashCode to work.
            ApplicationReference = applicationReference;
            ApplicationType = applicationType;
            ExportedActions = exportedActions;
            ImportedActions = importedActions;
        }
        /// <summary>
        ///     Gets the reference to the service.
        /// </summary>
        public IApplicationReference ApplicationReference { get; private set; }

        /// <summary>
        /// ApplicationType is not part of equality or the hash code, so two entries differing only
        /// in type are equal.
        /// </summary>
        public ApplicationType ApplicationType { get; private set; }
        
        /// <summary>
        ///     Gets the contracts exported by the service.
        /// </summary>
        public IEnumerable<IActionReference> ExportedActions { get; private set; }

        /// <summary>
        ///     Gets the contracts imported by the service.
        /// </summary>
        public IEnumerable<IServiceActionEntry> ImportedActions { get; private set; }

        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="obj">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as IServiceMapEntry);
        }
        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="other">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public bool Equals(IServiceMapEntry other)
        {
            if (other == null)
                return false;
            // Entries for different services are unequal before their action lists are compared.
            if (ApplicationReference.Equals(other.ApplicationReference) == false)
                return false;
            // Exported references are compared through IStrongReference, and order is ignored.
            if (ExportedActions.SequenceContentEquals<IStrongReference>(other.ExportedActions) == false)
                return false;
            return ImportedActions.SequenceContentEquals(other.ImportedActions);
        }
        /// <summary>
        ///     Gets the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash covers exactly the members Equals compares, leaving out ApplicationType, so
            // equal entries always hash alike.
            int hc = ApplicationReference.GetHashCode();
            hc = hc.Combine(ExportedActions.GetHashCodeRegardlessOrder());
            return hc.Combine(ImportedActions.GetHashCodeRegardlessOrder());

        }

    }
}
