/*
 * Flags enumeration entries whose value is zero or negative, overriding the base rule's per-value
 * hook and reporting the offending value as an issue.
 */
using System.Globalization;
using BrariVan.Synapse.Model.Aggregation;

namespace BrariVan.Synapse.Model.Validation.Rules.Enumerations
{

    internal sealed class EnumerationEntryValuesMustBePositive: BaseRule
    {
        public EnumerationEntryValuesMustBePositive(IMetadataSet metadataSet): base(metadataSet) { }

        protected override void ValidateEnumerationEntryValue(int enumEntryValue)
        {
            if (enumEntryValue <= 0)
            {
                // Invariant culture keeps the reported text the same under any locale, e.g. -5
                // becomes "-5".
                AddIssue(IssueCode.EnumerationEntryValuesMustBePositiveNumber, enumEntryValue.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

}
