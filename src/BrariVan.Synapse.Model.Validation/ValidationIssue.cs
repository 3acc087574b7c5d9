using System.Collections.Generic;

namespace BrariVan.Synapse.Model.Validation
{
    /// <summary>
    /// One finding of a rule; its text is the message, so a log line shows it as it reads.
    /// </summary>
    internal sealed class ValidationIssue : IValidationIssue
    {
        public ValidationIssue(string metadataSetVersion, Severity severity, IssueCode code, IEnumerable<string> trace, string message)
        {
            MetadataSetVersion = metadataSetVersion;
            Severity = severity;
            Code = code;
            Trace = trace;
            Message = message;
        }

        public string MetadataSetVersion { get; private set; }

        public Severity Severity { get; private set; }

        public IssueCode Code { get; private set; }

        public IEnumerable<string> Trace { get; private set; }

        public string Message { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} {1} ({2}): {3}", Severity, Code, MetadataSetVersion, Message);
        }
    }
}
