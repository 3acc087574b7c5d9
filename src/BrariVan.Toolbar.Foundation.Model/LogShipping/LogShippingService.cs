/*
 * Orchestrates log shipping. Each public method asks ILogGatheringService for an archive and then
 * hands it to ILogSendingService, always in that order, since sending needs the archive. The
 * variants differ in what is gathered and in how a send failure is handled: rethrow it, rethrow
 * after opening the archive's folder, or return the archive path. Opening the folder goes through
 * IAppProcessLauncher with the archive's parent directory.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using System.Collections.Generic;
using System.Threading;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.SendLogService;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    class LogShippingService : ILogShippingService
    {
        private static readonly ILog Log = LogManager.GetLogger<LogShippingService>();
        private readonly ILogGatheringService _logGatheringService;
        private readonly ILogSendingService _logSendingService;
        private readonly IAppProcessLauncher _appProcessLauncher;

        public LogShippingService(ILogSendingService logSendingService, ILogGatheringService logGatheringService, IAppProcessLauncher appProcessLauncher)
        {
            _logSendingService = logSendingService;
            _logGatheringService = logGatheringService;
            _appProcessLauncher = appProcessLauncher;
        }

        /// <summary>
        /// Gathering and sending are not caught here, so any failure propagates, and the send is
        /// given no cancellation.
        /// </summary>
        public async Task SendAllLogs(string text, LogSource source)
        {
            Log.InfoFormat("Gathering and sending all logs...");
            var logArchive = await _logGatheringService.GatherAllLogs();
            await _logSendingService.SendLogArchive(text, source, logArchive, CancellationToken.None);
        }

        public async Task SendToolbarLogs(string text, LogSource source)
        {
            Log.InfoFormat("Gathering and sending Toolbar logs...");
            var logArchive = await _logGatheringService.GatherToolbarLogs();
            await _logSendingService.SendLogArchive(text, source, logArchive, CancellationToken.None);
        }

        public async Task SendAppLogs(string text, LogSource source, string appKey)
        {
            var logArchive = await _logGatheringService.GatherAppLogs(appKey);
            await _logSendingService.SendLogArchive(text, source, logArchive, CancellationToken.None);
        }

        public async Task SendCorruptedLayoutLogs(string text, LogSource source)
        {
            var logArchive = await _logGatheringService.GatherCorruptedLayoutLogs();
            await _logSendingService.SendLogArchive(text, source, logArchive, CancellationToken.None);
        }

        /// <summary>
        /// The response is returned even when nothing was archived. The send is skipped when
        /// LogArchive is null, and a send failure propagates instead of returning the response.
        /// </summary>
        public async Task<GatherAppsLogsResponseBase> SendAppLogs(string text, LogSource source,
            IEnumerable<LogRequest> appRequests, CleanUpPreferenceOverride cleanUpPreferenceOverride = null)
        {
            var appsLogsResponse =
                await _logGatheringService.GatherAppsLogs(appRequests, cleanUpPreferenceOverride);

            if (appsLogsResponse.LogArchive != null)
            {
                await _logSendingService.SendLogArchive(text, source, appsLogsResponse.LogArchive);
            }
            return appsLogsResponse;
        }

        /// <summary>
        /// Gathering sits outside the try, so a gathering failure propagates with no folder
        /// fallback.
        /// </summary>
        public async Task SendAllLogsOrShowInFolder(string text, LogSource source)
        {
            Log.InfoFormat("Gathering and sending all logs with 'show in folder' fallback...");
            var logArchive = await _logGatheringService.GatherAllLogs();

            try
            {
                await _logSendingService.SendLogArchive(text, source, logArchive, CancellationToken.None);
            }
            catch (System.Exception)
            {
                Log.WarnFormat("An error occurred while sending logs. Showing local folder");
                // Opening the folder is started without awaiting, so the exception is rethrown at
                // once and opener failures are only logged.
                TaskHelper.IgnoreAwait(TaskHelper.RunOnThreadPool(() => OpenFileExplorer(logArchive)), Log,
                    "Exception while opening new folder");
                // Rethrown so that callers still see the send failure after the folder is offered.
                throw;
            }
        }

        /// <summary>
        /// Returns null after a successful send and the archive path after a failed one.
        /// </summary>
        public async Task<string> SendAllLogsOrGetArchivePath(string text, LogSource source, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            Log.InfoFormat("Gathering and sending all logs...");
            var logArchive = await _logGatheringService.GatherAllLogs();
            // Cancellation is checked before and after gathering because the gathering call takes
            // no token.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                await _logSendingService.SendLogArchive(text, source, logArchive, cancellationToken);
                return null;
            }
            catch (System.Exception)
            {
                // The catch covers every exception, including OperationCanceledException from the
                // send, so a cancellation once sending has begun also yields the path rather than
                // throwing.
                Log.WarnFormat("An error occurred while sending logs. Returning log archive path");
                return logArchive.Path;
            }
        }

        /// <summary>
        /// Gathers all logs and opens the folder that holds the archive without sending anything.
        /// Errors from either step are logged and rethrown.
        /// </summary>
        public async Task PrepareLogsForSending(string text, LogSource source)
        {
            Log.InfoFormat("Gathering and preparing all logs...");
            try
            {
                var logArchive = await _logGatheringService.GatherAllLogs();
                await OpenFileExplorer(logArchive);
            }
            catch (System.Exception)
            {
                Log.WarnFormat("An error occurred while preparing logs.");
                throw;
            }
        }

        private async Task OpenFileExplorer(ILogArchive logArchive)
        {
            await OpenFileExplorer(logArchive.Path);
        }

        private async Task OpenFileExplorer(string logArchivePath)
        {
            Log.DebugFormat("Opening directory with logs...");
            // The launcher gets the archive's folder rather than the file; for example,
            // logs\Archive.zip gives logs.
            var logArchiveFolder = System.IO.Path.GetDirectoryName(logArchivePath);
            await _appProcessLauncher.Start(logArchiveFolder);
        }
    }
}
