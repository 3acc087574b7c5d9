/*
 * Finds the next cut-off point and, on a thread-pool task, waits until that time and then performs
 * the toolbar cut-off. Perform returns at once, and exceptions are only logged.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.UI.Services.SessionExpiry;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	internal class ScheduleCutOffStep : IPostStartupStep
	{
		private readonly IToolbarCutOffService _toolbarCutOffService;
		private readonly IShutdownCheckService _shutdownCheckService;
		private readonly IDelayHelper _delayHelper;
		private static readonly ILog Log = LogManager.GetLogger<ScheduleCutOffStep>();

		public ScheduleCutOffStep(
			IToolbarCutOffService toolbarCutOffService,
			IShutdownCheckService shutdownCheckService,
			IDelayHelper delayHelper)
		{
			_toolbarCutOffService = toolbarCutOffService;
			_shutdownCheckService = shutdownCheckService;
			_delayHelper = delayHelper;
		}

		public Task Perform(StartupContext startupContext)
		{
			TaskHelper.IgnoreAwait(
				TaskHelper.ScheduleOnThreadPool(async () =>
				{
					var cutOffDateTime = _shutdownCheckService.GetNextCutOffPoint();
					// Example: if the cut-off is 90 minutes away, the remaining time is 1:30:00. A
					// cut-off that is now or already past gives zero or a negative value.
					var timeSpanBeforeCutOff = cutOffDateTime.Subtract(DateTimeOffset.UtcNow);
					Log.InfoFormat("Scheduling CutOff at {0} (remaining time: {1})", cutOffDateTime, timeSpanBeforeCutOff);

					// When the remaining time is zero or negative, the delay is skipped and the
					// cut-off runs at once.
					if (timeSpanBeforeCutOff > TimeSpan.Zero)
					{
						// The wait is passed CancellationToken.None, so it cannot be cancelled
						// from this code.
						await _delayHelper.Delay(timeSpanBeforeCutOff, CancellationToken.None);
					}

					await _toolbarCutOffService.PerformCutOff();
				}),
				Log,
				"Exception while scheduling cut off");

			return TaskHelper.CompletedTask;
		}
	}
}
