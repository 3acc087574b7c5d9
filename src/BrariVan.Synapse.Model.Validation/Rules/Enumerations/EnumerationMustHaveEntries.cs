/*
 * Flags an enumeration whose Entries sequence is empty, adding one validation issue through the
 * base rule's AddIssue.
 */
using System.Linq;
using BrariVan.Synapse.Model.Aggregation;

namespace BrariVan.Synapse.Model.Validation.Rules.Enumerations
{

    internal sealed class EnumerationMustHaveEntries: BaseRule
    {
        public EnumerationMustHaveEntries(IMetadataSet metadataSet): base(metadataSet) { }

        /// <summary>
        /// Any() stops at the first entry it finds, so a large entry collection is not counted in
        /// full.
        /// </summary>
        protected override void ValidateEnumeration(Entities.IEnumeration enumeration)
        {
            // An enumeration with no entries is reported once, by name.
            if (!enumeration.Entries.Any())
            {
                AddIssue(IssueCode.EnumerationMustHaveEntries, enumeration.Name.ToString());
            }
        }
    }

}
