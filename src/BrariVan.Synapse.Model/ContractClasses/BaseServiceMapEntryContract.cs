/*
 * Gives abstract subclasses a complete IServiceMapEntry whose members return fixed placeholders:
 * null for the reference and both action lists, and false from Equals for any argument.
 */
using System.Diagnostics.CodeAnalysis;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.ContractClasses
{
    [ExcludeFromCodeCoverage]
#pragma warning disable 660,661 // Does not need to implement == and !=
    internal abstract class BaseServiceMapEntryContract : IServiceMapEntry
#pragma warning restore 660,661
    {
        IApplicationReference IServiceMapEntry.ApplicationReference => null;

        /// <summary>
        /// This member is public rather than explicit like its siblings; DesktopApp is the first
        /// enum member, the same value that default(ApplicationType) gives.
        /// </summary>
        public ApplicationType ApplicationType => ApplicationType.DesktopApp;

        System.Collections.Generic.IEnumerable<BrariVan.Synapse.Model.References.IActionReference> IServiceMapEntry.ExportedActions => null;

        System.Collections.Generic.IEnumerable<IServiceActionEntry> IServiceMapEntry.ImportedActions => null;

        bool System.IEquatable<IServiceMapEntry>.Equals(IServiceMapEntry other)
        {
            return false;
        }
    }
}
