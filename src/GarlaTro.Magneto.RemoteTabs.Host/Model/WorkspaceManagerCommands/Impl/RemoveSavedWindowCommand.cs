/*
 * Removes a saved window from the active workspace after the user confirms in a flyout. Under the
 * workspace sync root it captures the active context, resolves the currently active running window
 * to use as the flyout's parent, and finds the saved entry by id. An id not in MyWindows logs and
 * yields false without any dialog. After a Delete choice the window is removed from the saved
 * title registry and from the context, the menu is refreshed and the client service is notified.
 * The result is true whether or not the user deleted, and false on an unknown id or when any step
 * throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Core.Wcf;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;
using GarlaTro.Infrastructure.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
	internal class RemoveSavedWindowCommand : IRemoveSavedWindowCommand
	{
		private static readonly Common.Logging.ILog Logger = Common.Logging.LogManager.GetLogger<RemoveSavedWindowCommand>();

		private readonly TaskScheduler _backgroundTaskScheduler;
		private readonly TaskFactory _uiTaskFactory;
		private readonly IFlyoutFactory _flyoutFactory;
		private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
		private readonly IWindowsTitleRegistry _windowsTitleRegistry;
		private readonly IWorkspaceClientService _workspaceClientService;
		private readonly IUiRepository _uiRepository;

		public RemoveSavedWindowCommand(
			TaskScheduler backgroundTaskScheduler,
			TaskFactory uiTaskFactory, 
			IFlyoutFactory flyoutFactory, 
			IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory, 
			IWindowsTitleRegistry windowsTitleRegistry, 
			IWorkspaceClientService workspaceClientService,
			IUiRepository uiRepository)
		{
			_backgroundTaskScheduler = backgroundTaskScheduler;
			_uiTaskFactory = uiTaskFactory;
			_flyoutFactory = flyoutFactory;
			_workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
			_windowsTitleRegistry = windowsTitleRegistry;
			_workspaceClientService = workspaceClientService;
			_uiRepository = uiRepository;
		}

		public Task<bool> Execute(IWorkspaceManagerState state, UiKey windowId)
		{
			WindowMenuEntryDto savedWindowDto;
			WorkspaceContext workspaceContext;
			// Stays null when no running window is Active or the controller cannot be resolved;
			// the flyout then gets a null parent.
			IWindow activeWindow = null;

			lock (state.GetWorkspaceContextSyncRoot())
			{
				workspaceContext = state.GetActiveWorkspaceContext();
				var menu = workspaceContext.Menu;
				// Only the first running window in the Active state is used, if there are several.
				var theActiveWindow = menu.RunningWindows.FirstOrDefault(w => w.State == MagnetoWindowState.Active);
				if (theActiveWindow != null)
				{
					_uiRepository.TryResolveController(theActiveWindow.WindowId, out activeWindow);
				}
			    
				savedWindowDto = menu.MyWindows.FirstOrDefault(w => w.WindowId == windowId);
			}

			if (savedWindowDto == null)
			{
				Logger.InfoFormat("Trying to remove unknown saved window: {0}", windowId);
				// An already-completed false task; no flyout is shown.
				return ThreadingExtensions.FalseTask;
			}

			return _uiTaskFactory
				.StartNew(() =>
				{
					// The saved entry's title names the window in the flyout; an empty set of area
					// results is passed.
					var results = _workspaceFlyoutViewModelFactory.CreateWindowRemoveFlyout(savedWindowDto.Title, Enumerable.Empty<AreaBeforeCloseResult>());
					return _flyoutFactory.Create(results).ShowAsync(activeWindow);
				})
				.Unwrap(_backgroundTaskScheduler)
				.ContinueWith(confirmationTask =>
				{
					// A faulted flyout (rethrown by Result) or a failure in any removal step is
					// logged and turned into false rather than a faulted task.
					try
					{
						if (confirmationTask.Result.Equals(WorkspaceFlyoutResult.Delete))
						{
							_windowsTitleRegistry.DeleteSaved(windowId);

							// Uses the context captured earlier rather than re-reading the active
							// one, so the removal targets the workspace that held the entry.
							lock (state.GetWorkspaceContextSyncRoot())
							{
								workspaceContext.RemoveSavedWindow(windowId);
								workspaceContext.RefreshWorkspaceMenu();
							}
							_workspaceClientService.WindowRemoved(windowId);
						}
					}
					catch (Exception e)
					{
						Logger.Error("Error on removing saved window", e);
						return false;
					}
					// Also reached when the user chose anything other than Delete, so true means
					// no error, not that a window was removed.
					return true;
				}, _backgroundTaskScheduler);
		}
	}
}
