/*
 * Reports each version that is zero or negative, passing its value as text with the issue.
 */
using BrariVan.Synapse.Model.Aggregation;
using System.Globalization;

namespace BrariVan.Synapse.Model.Validation.Rules.Versions
{
    internal sealed class VersionsArePositiveNumbers : BaseRule
    {
        public VersionsArePositiveNumbers(IMetadataSet metadataSet) : base(metadataSet)
        {
        }

        #region Overrides
        protected override void ValidateVersion(int version)
        {
            if (version <= 0)
            {
                // The invariant culture keeps the number's text independent of the current
                // culture, so -5 is rendered as "-5".
                AddIssue(IssueCode.VersionMustBePositiveNumber, version.ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion
    }
}
