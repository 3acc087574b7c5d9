/*
 * On toolbar shutdown, pushes locally made app updates to the server through the apps sync
 * service. The save is handed to the shutdown event's async-operation delegate and is not run
 * inside the void handler. The sync service comes from its factory only when shutdown happens, not
 * at construction.
 */
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.ApplicationsServices;

[ManualRegistration]
internal sealed class SaveLocalAppUpdatesOnShutdownService : IToolbarApplicationService
{
	private static readonly ILog Log = LogManager.GetLogger<SaveLocalAppUpdatesOnShutdownService>();
	private readonly IToolbarContext _toolbarContext;
	private readonly Func<IAppsSyncService> _appsSyncServiceFactory;

	public SaveLocalAppUpdatesOnShutdownService(IToolbarContext toolbarContext,
		Func<IAppsSyncService> appsSyncServiceFactory)
	{
		_toolbarContext = toolbarContext;
		_appsSyncServiceFactory = appsSyncServiceFactory;
	}

	public Task Initialize()
	{
		_toolbarContext.ToolbarShuttingDown += OnToolbarShuttingDown;
		return TaskHelper.CompletedTask;
	}

	private void OnToolbarShuttingDown(RegisterAsyncOperation registerTask)
	{
		registerTask.Invoke(async () =>
		{
			Log.Info("Saving local app updates to server on Toolbar shutting down");
			// A fresh service is taken from the factory on each shutdown. Any exception surfaces
			// in the registered task, not in the handler.
			await _appsSyncServiceFactory().SaveLocalUpdatesToServerAsync();
		});
	}
}
