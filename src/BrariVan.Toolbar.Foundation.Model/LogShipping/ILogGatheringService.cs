/*
 * Gathers logs into archives: all logs, toolbar logs only, one app's logs, or corrupted-layout
 * logs. Several app requests can be gathered together with a cleanup override, returning a
 * combined response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal interface ILogGatheringService
    {
        Task<ILogArchive> GatherAllLogs();
        Task<ILogArchive> GatherToolbarLogs();
        Task<ILogArchive> GatherAppLogs(string appKey);
        Task<GatherAppsLogsResponse> GatherAppsLogs(IEnumerable<LogRequest> logsRequests, CleanUpPreferenceOverride cleanUpPreferenceOverride);
        Task<ILogArchive> GatherCorruptedLayoutLogs();
    }
}
