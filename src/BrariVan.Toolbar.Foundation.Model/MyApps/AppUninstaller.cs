/*
 * Uninstalls an app by asking the directories provider for that app's directory and deleting it
 * recursively through the IO retry service.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.IO;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
	class AppUninstaller : IAppUninstaller
	{
		private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
		private readonly IIoRetryService _ioRetryService;

		public AppUninstaller(IToolbarDirectoriesProvider toolbarDirectoriesProvider,
			IIoRetryService ioRetryService)
		{
			Argument.RequireNotNull(toolbarDirectoriesProvider, "toolbarDirectoriesProvider");
			Argument.RequireNotNull(ioRetryService, "ioRetryService");

			_toolbarDirectoriesProvider = toolbarDirectoriesProvider;
			_ioRetryService = ioRetryService;
		}

		public Task Uninstall(IToolbarApp app)
		{
			var path = _toolbarDirectoriesProvider.GetApplicationDirectory(app.AppKey);

			// The path is resolved before the callback runs. The callback receives the file system
			// object from the retry service. The returned task is the caller's only signal of
			// whether the deletion succeeded.
			return _ioRetryService.TryPerformIoOperationAsync(fs => fs.DeleteDirectory(path, recursive: true));
		}
	}
}
