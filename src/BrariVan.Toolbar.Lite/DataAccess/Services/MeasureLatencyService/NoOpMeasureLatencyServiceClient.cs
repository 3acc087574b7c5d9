/*
 * Replaces latency pinging with a warning log. PingAsync returns an already finished Task<bool>
 * typed as Task, so callers awaiting it resume at once with no network call.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.MeasureLatencyService;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.DataAccess.Services.MeasureLatencyService
{
	public class NoOpMeasureLatencyServiceClient : IMeasureLatencyServiceClient
	{
		private static readonly ILog Log = LogManager.GetLogger<NoOpMeasureLatencyServiceClient>();

		public Task PingAsync()
		{
			Log.Warn($"Latency Monitoring Service should not be used in NG Lite");
			return Task.FromResult(true);
		}
	}
}
