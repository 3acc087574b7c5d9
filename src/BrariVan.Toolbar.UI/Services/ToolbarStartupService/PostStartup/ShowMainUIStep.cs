/*
 * Initializes the main window service as a post-startup step. Perform finishes only after that
 * initialization completes, and its continuation may resume on any thread.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.UI.Framework.MainWindow;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	[ManualRegistration]
	internal class ShowMainUIStep : IPostStartupStep
	{
		private readonly IMainWindowService _mainWindowService;

		public ShowMainUIStep(IMainWindowService mainWindowService)
		{
			_mainWindowService = mainWindowService;
		}

		public async Task Perform(StartupContext startupContext)
			=> await _mainWindowService.Initialize().ConfigureAwait(false);
	}
}
