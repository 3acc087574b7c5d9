using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    public interface ILogShippingService
    {
        // zip & send all toolbar, synapse and plexus logs
        Task SendAllLogs(string text, LogSource source);
        // zip & send all toolbar, synapse and plexus logs, or show in folder (if send to IIA is disabled). 
        Task SendAllLogsOrShowInFolder(string text, LogSource source);
        // zip and send or return a zip file path with all toolbar, synapse and plexus logs 
        Task<string> SendAllLogsOrGetArchivePath(string text, LogSource source, CancellationToken cancellationToken);
        // zip and send all toolbar logs
        Task SendToolbarLogs(string text, LogSource source);
        // zip & send specific app logs folder.
        Task SendAppLogs(string text, LogSource logSource, string appKey);
        /// <summary>
        /// Prepares logs using the text taken from the error dialog.
        /// </summary>
        Task PrepareLogsForSending(string toolbarNGLogsFromErrorDialog, LogSource source);
        /// <summary>
        /// Multi-app variant. It returns the gathering response instead of completing silently.
        /// </summary>
        Task<GatherAppsLogsResponseBase> SendAppLogs(string text, LogSource source, IEnumerable<LogRequest> appRequests, CleanUpPreferenceOverride cleanUpPreferenceOverride = null);
        // zip & send all *.blf
        Task SendCorruptedLayoutLogs(string text, LogSource source);
    }
}
