/*
 * Immutable record of a built zip archive's path and the app logs it contains; both values are
 * checked with Argument.RequireNotNull.
 */
using BrariVan.Toolbar.Foundation.Collections;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal class LogArchive : ILogArchive
    {
        public LogArchive(string path, IReadOnlyArray<AppLogInfo> includedAppLogs)
        {
            Argument.RequireNotNull(path, nameof(path));
            Argument.RequireNotNull(includedAppLogs, nameof(includedAppLogs));
            Path = path;
            IncludedAppLogs = includedAppLogs;
        }

        public string Path { get; }
        public IReadOnlyArray<AppLogInfo> IncludedAppLogs { get; private set; }

        public override string ToString()
        {
            // Doubled braces are literal, giving e.g. {Path: x.zip, IncludedAppLogs: [a, b]}.
            return
                $"{{Path: {Path}, IncludedAppLogs: [{string.Join(", ", IncludedAppLogs)}]}}";
        }
    }
}
