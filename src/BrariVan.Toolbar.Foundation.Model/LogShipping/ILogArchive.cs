/*
 * A built log archive: its path and the app logs it includes.
 */
using BrariVan.Toolbar.Foundation.Collections;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal interface ILogArchive
    {
        string Path { get; }

        IReadOnlyArray<AppLogInfo> IncludedAppLogs { get; }
    }
}
