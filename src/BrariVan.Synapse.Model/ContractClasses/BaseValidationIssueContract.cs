/*
 * Implements IValidationIssue explicitly with fixed placeholders: Warning severity, a null trace,
 * message and version, and default(IssueCode), which is zero and matches no declared code.
 */
using BrariVan.Synapse.Model.Validation;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace BrariVan.Synapse.Model.ContractClasses
{
    [ExcludeFromCodeCoverage]
    internal abstract class BaseValidationIssueContract : IValidationIssue
    {
        Severity IValidationIssue.Severity => Severity.Warning;

        IEnumerable<string> IValidationIssue.Trace => null;

        string IValidationIssue.Message => null;

        IssueCode IValidationIssue.Code => default(IssueCode);

        string IValidationIssue.MetadataSetVersion => null;
    }
}
