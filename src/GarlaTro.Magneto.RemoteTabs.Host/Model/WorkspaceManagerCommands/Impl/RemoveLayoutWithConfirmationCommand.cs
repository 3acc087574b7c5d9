/*
 * Deletes a saved layout after the user confirms in a flyout. The layout name is read from the
 * active workspace context under its sync root. A removal flyout naming that layout is then shown
 * on the UI task factory over the given parent window. Only a Delete result triggers removal: the
 * layout leaves the title registry and the active workspace context, and the client service is
 * notified. Any other result completes the task without changes.
 */
using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts;
using GarlaTro.Core.Wcf;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.TitleRegistry;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Windows;
using GarlaTro.Infrastructure.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
	internal class RemoveLayoutWithConfirmationCommand : IRemoveLayoutWithConfirmationCommand
	{
		private static readonly Common.Logging.ILog Logger = Common.Logging.LogManager.GetLogger<RemoveLayoutWithConfirmationCommand>();

		private readonly TaskScheduler _backgroundTaskScheduler;
		private readonly TaskFactory _uiTaskFactory;
		private readonly IFlyoutFactory _flyoutFactory;
		private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
		private readonly ILayoutsTitleRegistry _layoutsTitleRegistry;
		private readonly IWorkspaceClientService _workspaceClientService;

		public RemoveLayoutWithConfirmationCommand(
			TaskScheduler backgroundTaskScheduler, 
			TaskFactory uiTaskFactory, 
			IFlyoutFactory flyoutFactory, 
			IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
			ILayoutsTitleRegistry layoutsTitleRegistry, 
			IWorkspaceClientService workspaceClientService)
		{
			_backgroundTaskScheduler = backgroundTaskScheduler;
			_uiTaskFactory = uiTaskFactory;
			_flyoutFactory = flyoutFactory;
			_workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
			_layoutsTitleRegistry = layoutsTitleRegistry;
			_workspaceClientService = workspaceClientService;
		}

		/// <summary>
		/// The name is fetched before the dialog opens. The returned task completes after the
		/// removal or the no-op, and faults if the flyout task faulted, because reading Result
		/// rethrows.
		/// </summary>
		public Task Execute(
			UiKey layoutId, 
			IWindow parentWindow, 
			IWorkspaceManagerState state)
		{
			var layoutName = GetLayoutName(layoutId, state);

			return ShowConfirmationDialog(layoutName, parentWindow)
				.ContinueWith(confirmationResultTask =>
				{
					if (confirmationResultTask.Result.Equals(WorkspaceFlyoutResult.Delete))
					{
						RemoveLayout(layoutId, state);
					}
				}, _backgroundTaskScheduler);
		}

		private Task<FlyoutResult> ShowConfirmationDialog(
			string layoutName,
			IWindow parentWindow)
		{
			Logger.Info($"Showing remove layout dialog");
			// The flyout is created and shown on the UI thread. ShowAsync's own task is unwrapped,
			// so the result is the user's choice, not the inner task.
			return _uiTaskFactory.StartNew(() =>
			{
				var results = _workspaceFlyoutViewModelFactory.CreateLayoutRemoveFlyout(layoutName);
				return _flyoutFactory.Create(results).ShowAsync(parentWindow);
			})
			.Unwrap(_backgroundTaskScheduler);
		}

		private void RemoveLayout(UiKey layoutId, IWorkspaceManagerState state)
		{
			// Only the context mutation is done under the sync root; the registry deletion before
			// it and the client notification after it run outside the lock.
			_layoutsTitleRegistry.Delete(layoutId);

			lock (state.GetWorkspaceContextSyncRoot())
			{
				var workspaceContext = state.GetActiveWorkspaceContext();
				// The menu is refreshed only when DeleteLayout reports true.
				if (workspaceContext.DeleteLayout(layoutId))
				{
					workspaceContext.RefreshWorkspaceMenu();
				}
			}
			_workspaceClientService.LayoutDeleted(layoutId);
		}

		private string GetLayoutName(
			UiKey layoutId,
			IWorkspaceManagerState state)
		{
			// Same sync root as RemoveLayout, so reading the name cannot interleave with another
			// locked change to the active context.
			lock (state.GetWorkspaceContextSyncRoot())
			{
				return state.GetActiveWorkspaceContext().GetLayoutName(layoutId);
			}
		}
	}
}
