/*
 * Drops log uploads and log messages instead of sending them. Both methods only write the same
 * warning and return a completed task, ignoring the archive, cancellation token, title and
 * message.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.SendLogService;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.DataAccess.Services.SendLogsService
{
	public class NoOpSendLogsServiceClient : ISendLogServiceClient
	{
		private static readonly ILog Log = LogManager.GetLogger<NoOpSendLogsServiceClient>();

		public Task Upload(LogArchiveDto logArchiveDto, CancellationToken cancellationToken)
		{
			Log.Warn($"Send logs should not be executed from NG Lite");
			return Task.FromResult(true);
		}

		public Task SendLogMessage(string title, string message)
		{
			Log.Warn($"Send logs should not be executed from NG Lite");
			return Task.FromResult(true);
		}
	}
}
