/*
 * Startup step that tells the running-app list persistence service to start listening for app
 * state changes, then returns an already completed task; nothing the service does later is awaited
 * here.
 */
using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
	internal class StartListeningRunningAppStatesStep : IStartupStep
	{
		private readonly IPersistRunningAppListService _persistRunningAppListService;

		public StartListeningRunningAppStatesStep(IPersistRunningAppListService persistRunningAppListService)
		{
			_persistRunningAppListService = persistRunningAppListService;
		}

		public Task Perform(StartupContext startupContext)
		{
			_persistRunningAppListService.StartListening();

			return TaskHelper.CompletedTask;
		}

		public string Description => "Start listening running app states changes";
	}
}
