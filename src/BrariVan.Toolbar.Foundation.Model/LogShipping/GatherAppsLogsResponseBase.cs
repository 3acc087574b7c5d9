/*
 * Common base for log-gathering results: subclasses decide Success, and the failed app key
 * dictionary is kept exactly as passed in.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    public abstract class GatherAppsLogsResponseBase
    {
        public abstract bool Success { get; }

        public Dictionary<string, string> FailedAppKeys { get; }

        public GatherAppsLogsResponseBase(Dictionary<string, string> failedAppKeys)
        {
            FailedAppKeys = failedAppKeys;
        }
    }
}
