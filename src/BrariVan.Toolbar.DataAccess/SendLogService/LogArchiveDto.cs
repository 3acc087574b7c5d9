/*
 * Describes a log archive to send: the archive file path, free text, the client log type, and the
 * IDs of apps with issues.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Collections;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace BrariVan.Toolbar.DataAccess.SendLogService
{
    public class LogArchiveDto
    {
        [SuppressMessage("Usage", "CA2208:Instantiate argument exceptions correctly", Justification = "Argument appWithIssueIds is bad, no permission error")]
        public LogArchiveDto(string archiveFilePath, string text, IReadOnlyArray<int> appWithIssueIds, string clientLogType)
        {
            // The IDs, path and log type must be given, while text may be null.
            Argument.RequireNotNull(appWithIssueIds, nameof(appWithIssueIds));           

            Argument.RequireNotNull(archiveFilePath, nameof(archiveFilePath));
            Argument.RequireNotNull(clientLogType, nameof(clientLogType));

            // Null text is stored as an empty string, so Text is never null.
            Text = text ?? String.Empty;
            ArchiveFilePath = archiveFilePath;
            AppsWithIssueIds = appWithIssueIds;
            ClientLogType = clientLogType;
        }

        public override string ToString()
        {
            // ClientLogType is left out of this text. The IDs are printed comma-separated, for
            // example [3, 7].
            return $"{{Text: {Text}, ArchiveFilePath: {ArchiveFilePath}, AppWithIssueIds: [{String.Join(", ", AppsWithIssueIds)}]}}";
        }

        public string Text { get; private set; }

        public string ClientLogType { get; private set; }

        public string ArchiveFilePath { get; private set; }

        public IReadOnlyArray<int> AppsWithIssueIds { get; private set; }
    }
}
