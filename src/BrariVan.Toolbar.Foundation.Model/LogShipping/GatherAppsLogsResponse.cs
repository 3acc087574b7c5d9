/*
 * Result of gathering app logs: it succeeds exactly when an archive was produced, and it carries
 * the failed app keys alongside.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal class GatherAppsLogsResponse : GatherAppsLogsResponseBase
    {
        public override bool Success => LogArchive != null;
        public ILogArchive LogArchive { get; }

        public GatherAppsLogsResponse(ILogArchive logArchive, Dictionary<string, string> failedAppKeys) : base(failedAppKeys)
        {
            LogArchive = logArchive;
        }
    }
}
