/*
 * Startup step that adds up the UI duration of every step the startup performance monitor has
 * recorded so far. It sends that total, together with the toolbar update duration read from
 * statistics, as a launched event. The send is not awaited, so the step completes without waiting
 * for it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Model.Monitoring;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
	internal class SendStartupDurationMisEvent : IStartupStep
	{
		private readonly IMISServiceClient _misServiceClient;
		private readonly IToolbarStatisticsReader _toolbarStatisticsReader;

		public SendStartupDurationMisEvent(IMISServiceClient misServiceClient,
			IToolbarStatisticsReader toolbarStatisticsReader)
		{
			_misServiceClient = misServiceClient;
			_toolbarStatisticsReader = toolbarStatisticsReader;
		}

		public Task Perform(StartupContext startupContext)
		{
			// The sum is in milliseconds as a double; for example, steps of 120 ms and 80.5 ms
			// give 200.5, which is turned back into a TimeSpan below. With no recorded steps the
			// total is 0.
			var timeToLaunch = startupContext.StartupPerfMonitor.GetSteps().Sum(x => x.UIDuration.TotalMilliseconds);
			TaskHelper.IgnoreAwait(_misServiceClient.RegisterToolbarLaunchedEvent(_toolbarStatisticsReader.ReadToolbarUpdateDuration(), TimeSpan.FromMilliseconds(timeToLaunch)));
			return TaskHelper.CompletedTask;
		}

		public string Description => "Sending startup duration MIS event";
	}
}
