/*
 * Raises a warning for each service-map entry that neither imports nor exports any action. It
 * passes Severity.Warning explicitly instead of using the shorter AddIssue form.
 */
using BrariVan.Synapse.Model.Aggregation;
using System.Linq;

namespace BrariVan.Synapse.Model.Validation.Rules.Services
{
    internal sealed class ServiceMustExportOrImportActions : BaseRule
    {
        public ServiceMustExportOrImportActions(IMetadataSet metadataSet) : base(metadataSet)
        {
        }

        #region Overrides
        protected override void ValidateServiceMapEntry(IServiceMapEntry serviceMapEntry)
        {
            var importedCount = serviceMapEntry.ImportedActions.Count();
            var exportedCount = serviceMapEntry.ExportedActions.Count();
            // Both counts are non-negative, so the sum is zero only when both are zero. For
            // example, zero imports with one export raises nothing.
            if (importedCount + exportedCount == 0)
            {
                AddIssue(Severity.Warning, IssueCode.ServiceMustExportOrImportAction, serviceMapEntry.ApplicationReference.ToString());
            }
        }
        #endregion
    }
}
