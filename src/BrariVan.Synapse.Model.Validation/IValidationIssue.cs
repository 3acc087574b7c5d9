using System;
using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Validation
{
    /// <summary>
    /// Validation issue (error or warning)
    /// </summary>
    public interface IValidationIssue
    {
        /// <summary>
        /// Metadata set version issue was found in
        /// </summary>
        String MetadataSetVersion { get; }

        /// <summary>
        /// Error or warning
        /// </summary>
        Severity Severity { get; }

        /// <summary>
        /// Code of the issue
        /// </summary>
        IssueCode Code { get; }

        /// <summary>
        /// StackTrace to the element which has produced the issue
        /// </summary>
        IEnumerable<String> Trace { get; }

        /// <summary>
        /// Human readable message
        /// </summary>
        String Message { get; }
    }
}
