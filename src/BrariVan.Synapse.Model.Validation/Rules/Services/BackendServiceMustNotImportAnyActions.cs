/*
 * Flags each service-map entry whose application type is BackendService and that imports one or
 * more actions. Entries of other application types return before their imports are counted.
 */
using BrariVan.Synapse.Model.Aggregation;
using System.Linq;
namespace BrariVan.Synapse.Model.Validation.Rules.Services
{
    internal sealed class BackendServiceMustNotImportAnyActions : BaseRule
    {
        public BackendServiceMustNotImportAnyActions(IMetadataSet metadataSet) : base(metadataSet)
        {
        }

        #region Overrides
        protected override void ValidateServiceMapEntry(IServiceMapEntry serviceMapEntry)
        {
            if (serviceMapEntry.ApplicationType != ApplicationType.BackendService)
            {
                return;
            }
            // The count is only compared against zero, so a backend service importing three
            // actions still raises a single issue naming its application reference.
            var importedCount = serviceMapEntry.ImportedActions.Count();
            if (importedCount > 0)
            {
                AddIssue(IssueCode.BackendServiceMustNotImportActions, serviceMapEntry.ApplicationReference.ToString());
            }
        }
        #endregion
    }
}
