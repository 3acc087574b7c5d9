/*
 * Flags namespace names containing any character other than a letter, digit, dot or underscore,
 * through the base rule's per-namespace hook.
 */
using BrariVan.Synapse.Model.Aggregation;

namespace BrariVan.Synapse.Model.Validation.Rules.Names
{

    internal sealed class NamespacesUseDotSeparator: BaseRule
    {
        public NamespacesUseDotSeparator(IMetadataSet metadataSet): base(metadataSet) { }

        protected override void ValidateNamespaceName(string namespaceName)
        {
            foreach (var character in namespaceName)
            {
                // IsLetterOrDigit accepts Unicode letters, so "Données" passes while "My-Space" is
                // flagged for its hyphen.
                if (!(char.IsLetterOrDigit(character) || (character == '.') || (character == '_')))
                {
                    AddIssue(IssueCode.NamespaceMustUseDotSeparator, namespaceName);
                }

            }
        }
    }

}
