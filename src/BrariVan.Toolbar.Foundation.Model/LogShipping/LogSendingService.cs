/*
 * Uploads a gathered log archive together with the user's text, the archive's app ids and a
 * description of the source. After the upload, it reports the included app names to the MIS
 * service. The upload is awaited inside work handed to TaskHelper.RunOnThreadPool. The MIS report
 * starts only after Upload returns and is not awaited.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Extensions;
using System;
using System.Linq;
using System.Threading;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.SendLogService;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    internal class LogSendingService : ILogSendingService
    {
        private readonly ISendLogServiceClient _sendLogServiceClient;
        private readonly IMISServiceClient _misServiceClient;
        private static readonly ILog Log = LogManager.GetLogger<LogSendingService>();

        public LogSendingService(ISendLogServiceClient sendLogServiceClient, IMISServiceClient misServiceClient)
        {
            _sendLogServiceClient = sendLogServiceClient;
            _misServiceClient = misServiceClient;
        }

        public async Task SendLogArchive(string text, LogSource source, ILogArchive logArchive,
            CancellationToken cancellationToken = default)
        {
            // The whole send runs as a delegate passed to TaskHelper.RunOnThreadPool along with
            // the same cancellation token.
            await TaskHelper.RunOnThreadPool(async () =>
            {
                Log.InfoFormat("Send log archive: {0}.", logArchive.Path);

                var logArchiveSource = source.GetEnumDescriptionAttributeValueSafe();

                // IncludedAppLogs is enumerated twice: once for ids here and once for names below.
                var appIds = logArchive.IncludedAppLogs.Select(x => x.AppId).ToReadOnlyArray();

                var archiveDto = new LogArchiveDto(logArchive.Path, text, appIds, logArchiveSource);
                await _sendLogServiceClient.Upload(archiveDto, cancellationToken);

                Log.InfoFormat("Logs were uploaded successfully: {0}.", archiveDto);

                var appNames = logArchive.IncludedAppLogs.Select(x => x.AppName);

                // Reached only if Upload did not throw. The MIS call is not awaited, and its
                // failures are logged with this message instead of failing the send.
                TaskHelper.IgnoreAwait(TaskHelper.LogAndIgnoreExceptions(_misServiceClient.RegisterSendLogs(appNames), Log,
                    "Cannot send MIS event that logs sent"));
            }, cancellationToken);
        }
    }
}
