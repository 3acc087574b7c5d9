/*
 * Opens a wizard flyout for sharing a layout. The layout can be the running workspace, one running
 * tab or window, or a saved window or layout. Each entry point gathers WindowLayoutData, narrows
 * it to the requested tab or window, and wraps each window in a checkbox view model. It then
 * builds a wizard view model, or reuses the cached one when a SHA-256 hash of those view models
 * matches. The wizard's next step asks the URL command for a link. On failure the wizard closes
 * and an error flyout appears, and its retry reopens the wizard at the same place. The cached
 * wizard is cleared when a flyout ends with Close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Common.Extensions;
using Newtonsoft.Json;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Threading;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel.ShareLayout;
using GarlaTro.UI.Contracts.Flyout;
using IWindow = GarlaTro.UI.Windows.IWindow;
using WindowDto = GarlaTro.Magneto.RemoteTabs.Contracts.Model.WindowDto;
using WindowLayoutData = GarlaTro.Magneto.RemoteTabs.Contracts.WindowLayoutData;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
	internal class ShareLayoutCommand : IShareLayoutCommand
	{
		private static readonly ILog Logger = LogManager.GetLogger<ShareLayoutCommand>();

		private readonly TaskFactory _uiTaskFactory;
		private readonly ICreateSharedLayoutUrlCommand _createSharedLayoutUrlCommand;
		private readonly IFlyoutFactory _flyoutFactory;
		private readonly ILayoutSharingFlyoutViewModelFactory _layoutSharingFlyoutViewModelFactory;
		private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
		private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;
		private readonly IUserEmailProvider _userEmailProvider;

		/// <summary>
		/// Cached wizard, replaced under the lock below whenever the hash of the windows to share
		/// changes, so reopening the same selection keeps its wizard state.
		/// </summary>
		private IShareLayoutWizardVm _shareLayoutViewModel;
		private readonly object _shareLayoutViewModelAccess = new object();

		public ShareLayoutCommand(TaskFactory uiTaskFactory, IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
			IFlyoutFactory flyoutFactory, ILayoutSharingFlyoutViewModelFactory layoutSharingFlyoutViewModelFactory,
			ICreateSharedLayoutUrlCommand createSharedLayoutUrlCommand,
			IWorkspaceLayoutProvider workspaceLayoutProvider,
			IUserEmailProvider userEmailProvider)
		{
			_uiTaskFactory = uiTaskFactory;
			_workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
			_flyoutFactory = flyoutFactory;
			_layoutSharingFlyoutViewModelFactory = layoutSharingFlyoutViewModelFactory;
			_createSharedLayoutUrlCommand = createSharedLayoutUrlCommand;
			_workspaceLayoutProvider = workspaceLayoutProvider;
			_userEmailProvider = userEmailProvider;
		}

		public Task ShareCurrentLayout(IWorkspaceManagerState state, IWindow parentWindow)
		{
			return ShareRunningLayout(state, parentWindow);
		}

		public Task ShareRunningTab(WorkspaceManager state, IWindow parentWindow, BrariVan.Shell.Contracts.Modularity.UiKey tabIdToShare)
		{
			return ShareRunningLayout(state, parentWindow, tabIdToShare);
		}

		public Task ShareRunningWindow(WorkspaceManager state, IWindow parentWindow, BrariVan.Shell.Contracts.Modularity.UiKey windowIdToShare)
		{
			return ShareRunningLayout(state, parentWindow, null, windowIdToShare);
		}

		public Task ShareSavedWindow(BrariVan.Shell.Contracts.Modularity.UiKey windowIdToShare, WindowLayoutData savedWindowLayout)
		{
			// The saved window is still filtered by windowIdToShare, so a WindowId that does not
			// match yields no view models and the call ends with Cancel.
			WindowLayoutData[] layoutsList = { savedWindowLayout };
			IShareLayoutWizardVm shareLayoutViewModel = BuildShareLayoutViewModel(layoutsList, null, windowIdToShare);
			if (shareLayoutViewModel == null)
			{
				Logger.Warn("Trying to share non-existing layout");
				return FlyoutResult.Cancel.FromValue();
			}

			return ShowFlyout(shareLayoutViewModel);
		}

		public Task ShareSavedLayout(BrariVan.Shell.Contracts.Modularity.UiKey layoutId, WindowLayoutData[] layoutWindows)
		{
			WindowLayoutData[] layoutsList = layoutWindows;
			IShareLayoutWizardVm shareLayoutViewModel = BuildShareLayoutViewModel(layoutsList, null, null, layoutId);
			if (shareLayoutViewModel == null)
			{
				Logger.Warn("Trying to share non-existing layout");
				return FlyoutResult.Cancel.FromValue();
			}

			return ShowFlyout(shareLayoutViewModel);
		}

		private async Task<FlyoutResult> ShareRunningLayout(IWorkspaceManagerState state, IWindow parentWindow,
			BrariVan.Shell.Contracts.Modularity.UiKey? tabIdToShare = null,
			BrariVan.Shell.Contracts.Modularity.UiKey? windowIdToShare = null)
		{
			// The running windows are collected asynchronously before any view model exists, so
			// the flyout always reflects the current workspace.
			WindowLayoutData[] availableWindows = await GetAvailableWindows(state);

			IShareLayoutWizardVm shareLayoutViewModel = BuildShareLayoutViewModel(availableWindows, tabIdToShare, windowIdToShare);
			if (shareLayoutViewModel == null)
			{
				Logger.Warn("Trying to share non-existing layout");
				return FlyoutResult.Cancel;
			}

			// Running layouts anchor the flyout to the parent window rather than to a rectangle.
			return await ShowFlyout(shareLayoutViewModel, null, parentWindow);
		}

		private IShareLayoutWizardVm BuildShareLayoutViewModel(WindowLayoutData[] collectedWindowsLayout,
			BrariVan.Shell.Contracts.Modularity.UiKey? tabIdToShare = null,
			BrariVan.Shell.Contracts.Modularity.UiKey? windowIdToShare = null,
			BrariVan.Shell.Contracts.Modularity.UiKey? layoutId = null)
		{
			// When a tab or window is targeted, every checkbox starts checked; sharing a whole
			// layout starts them all unchecked.
			bool usePreselectedViews = tabIdToShare != null || windowIdToShare != null;
			LayoutWindowCheckBoxViewModel[] windowsViewModels = GetWindowsToShare(collectedWindowsLayout, tabIdToShare, windowIdToShare)
				.Select(w => new LayoutWindowCheckBoxViewModel(w) { IsChecked = usePreselectedViews }).ToArray();

			// Empty when there are no running windows, the tab id is not found, or no window has
			// the requested id; callers turn the null into Cancel.
			if (windowsViewModels.Length == 0)
			{
				return null;
			}

			// The JSON includes IsChecked, so the same windows opened with and without
			// preselection hash differently and get separate wizards.
			string dataHash = GetHashString(JsonConvert.SerializeObject(windowsViewModels));
			lock (_shareLayoutViewModelAccess)
			{
				if (_shareLayoutViewModel == null || _shareLayoutViewModel.DataHash != dataHash)
				{
					_shareLayoutViewModel = CreateFlyoutShareWizard(windowsViewModels, dataHash, usePreselectedViews, layoutId);
				}
				else
				{
					Logger.Info("Show share layout flyout from cache");
				}
			}

			return _shareLayoutViewModel;
		}

		/// <summary>
		/// Yields zero or one window. It finds the first window holding a tab with the given AreaId
		/// and builds a one-tab window from it. That window is titled after the tab and keeps the
		/// source window's id and size. As an iterator it runs only when the caller enumerates it.
		/// </summary>
		private static IEnumerable<WindowLayoutData> ExtractTabAsWindow(WindowLayoutData[] runningWindowsLayout, BrariVan.Shell.Contracts.Modularity.UiKey tabIdToShare)
		{
			TabDto tabToShareDto = null;
			WindowLayoutData windowLayout = null;
			foreach (WindowLayoutData window in runningWindowsLayout)
			{
				tabToShareDto = window.WindowDto.GetTabs().FirstOrDefault(t => t.AreaId == tabIdToShare);
				if (tabToShareDto != null)
				{
					windowLayout = window;
					break;
				}
			}

			if (tabToShareDto == null)
			{
				yield break;
			}

			WindowDto windowDtoMock = new WorkspaceBuilder().WithWindow(tabToShareDto.Title, windowLayout.WindowDto.WindowId).WithSize(windowLayout.WindowDto.Size)
				.WithTab(tabToShareDto.AreaId.ToString()).WithIcon(tabToShareDto.Base64Icon).WithTitle(tabToShareDto.Title).WithTitleOverriden(tabToShareDto.IsTitleOverriden).Workspace().Build().Windows.First();
			var tabLayout = windowLayout.AreaLayouts.FirstOrDefault(sral => sral.AreaId == tabIdToShare);
			// A tab without a stored area layout is shared with an empty layout array.
			SerializedRemoteAreaLayout[] windowAreaLayouts = tabLayout == null ? new SerializedRemoteAreaLayout[0] : new[] { tabLayout };
			yield return new WindowLayoutData(windowDtoMock, windowAreaLayouts);
		}

		private async Task<WindowLayoutData[]> GetAvailableWindows(IWorkspaceManagerState state)
		{
			BrariVan.Shell.Contracts.Modularity.UiKey[] workspaceWindowKeys;
			// The lock is held only to copy the running window ids, so the await below runs
			// without it.
			lock (state.GetWorkspaceContextSyncRoot())
			{
				WorkspaceContext workspaceContext = state.GetActiveWorkspaceContext();
				workspaceWindowKeys = workspaceContext.RunningWindowIds.ToArray();
			}

			if (workspaceWindowKeys.Length == 0)
			{
				// No running windows means the layout provider is not called at all.
				return new WindowLayoutData[0];
			}

			WindowLayoutData[] collectedWindowsLayout = await _workspaceLayoutProvider.CollectWindows(new HashSet<BrariVan.Shell.Contracts.Modularity.UiKey>(workspaceWindowKeys), true);
			// Fewer layouts than keys is logged, not treated as an error; for example 5 keys and 3
			// layouts logs "Filtered 2 of 5".
			if (collectedWindowsLayout.Length < workspaceWindowKeys.Length)
			{
				Logger.WarnFormat("Filtered {0} of {1} windows for layout sharing wizard", workspaceWindowKeys.Length - collectedWindowsLayout.Length, workspaceWindowKeys.Length);
			}

			return collectedWindowsLayout;
		}

		private static IEnumerable<WindowLayoutData> GetWindowsToShare(WindowLayoutData[] availableWindows, BrariVan.Shell.Contracts.Modularity.UiKey? tabIdToShare, BrariVan.Shell.Contracts.Modularity.UiKey? windowIdToShare)
		{
			if (tabIdToShare != null)
			{
				return ExtractTabAsWindow(availableWindows, tabIdToShare.Value);
			}

			// With neither id given, every available window is offered.
			return windowIdToShare != null ? availableWindows.Where(w => w.WindowDto.WindowId == windowIdToShare) : availableWindows;
		}

		private IShareLayoutWizardVm CreateFlyoutShareWizard(LayoutWindowCheckBoxViewModel[] windowsViewModels, string dataHash, bool usePreselectedViews, BrariVan.Shell.Contracts.Modularity.UiKey? layoutId)
		{
			var shareLayoutWizardViewModel = new ShareLayoutWizardVm(windowsViewModels, dataHash, _userEmailProvider, usePreselectedViews, _uiTaskFactory);

			// The handler starts the next step without awaiting it; its exceptions are logged and
			// dropped, and the layoutId captured here goes to the URL command.
			shareLayoutWizardViewModel.SetNextStepHandler(windowsData =>
			{
				TaskHelper.LogAndIgnoreExceptions(ExecuteShareLayoutNextStep(shareLayoutWizardViewModel, windowsData, layoutId), Logger,
					"Error on second step in layout sharing");
			});
			return shareLayoutWizardViewModel;
		}

		private async Task ExecuteShareLayoutNextStep(IShareLayoutWizardVm shareLayoutWizardViewModel, WindowLayoutData[] windowsData,
			BrariVan.Shell.Contracts.Modularity.UiKey? layoutId)
		{
			try
			{
				ShareLayoutResponse layoutLink = await _createSharedLayoutUrlCommand.Execute(windowsData, layoutId);
				// The callback handed to the second step reuses the error flow, so later failures
				// inside the wizard also close it and offer a retry.
				shareLayoutWizardViewModel.ShowSecondStep(layoutLink.Url, layoutLink.AreaIcons, windowsData.Select(w => w.WindowDto),
					() => { ShowAndForgetError(shareLayoutWizardViewModel); });
			}
			catch (TaskCanceledException)
			{
				// Cancellation closes the wizard quietly; every other exception goes to the error
				// flyout instead.
				Logger.Warn("Layout sharing task was cancelled");
				shareLayoutWizardViewModel.Close(FlyoutResult.Cancel);
			}
			catch (Exception ex)
			{
				Logger.ErrorFormat("Layout sharing task thrown an exception", ex);
				ShowAndForgetError(shareLayoutWizardViewModel);
			}
		}

		private async Task<FlyoutResult> ShowFlyout(IShareLayoutWizardVm shareLayoutWizardViewModel, Rectangle? parentRectangle = null, IWindow parentWindow = null)
		{
			// StartNew yields a Task of the ShowAsync task. The outer await gets the task created
			// on the UI thread, and the inner await waits until the flyout is dismissed.
			// ConfigureAwait(false) keeps both continuations off the UI thread.
			var result = await (await _uiTaskFactory.StartNew(() =>
			{
				IFlyoutViewModel flyoutViewModel = _layoutSharingFlyoutViewModelFactory.CreateLayoutSharingFlyout(shareLayoutWizardViewModel);
				return _flyoutFactory.Create(flyoutViewModel).ShowAsync(parentWindow, parentRectangle);
			}).ConfigureAwait(false)).ConfigureAwait(false);

			// Only Close drops the cache; other results such as Cancel leave the wizard to be
			// reused on the next share.
			if (result.Equals(FlyoutResult.Close))
			{
				_shareLayoutViewModel = null;
			}

			return result;
		}

		private Rectangle? GetActiveFlyoutRectangle()
		{
			return _flyoutFactory.ActiveFlyout?.GetRectangle();
		}

		private void ShowAndForgetError(IShareLayoutWizardVm shareLayoutWizardViewModel)
		{
			TaskHelper.LogAndIgnoreExceptions(ShowError(shareLayoutWizardViewModel), Logger, "Error on showing error flyout");
		}

		private async Task<FlyoutResult> ShowError(IShareLayoutWizardVm shareLayoutWizardViewModel)
		{
			// Read before the wizard is closed, so the error flyout opens where the wizard was.
			Rectangle? flyoutRectangle = GetActiveFlyoutRectangle();

			shareLayoutWizardViewModel.Close(FlyoutResult.Cancel);
			var flyoutAction = await _uiTaskFactory.StartNew(() =>
			{
				var flyoutViewModel = _workspaceFlyoutViewModelFactory.CreateLayoutSharingErrorFlyout();
				IFlyout flyout = _flyoutFactory.Create(flyoutViewModel);
				var task = flyout.ShowAsync(null, flyoutRectangle);
				// Updated to the error flyout's own rectangle, so a retry reopens the wizard at
				// that spot.
				flyoutRectangle = flyout.GetRectangle();

				return task;
			}).ConfigureAwait(false);
			var result = await flyoutAction;

			if (result.Equals(ShareLayoutFlyoutResult.TryAgain))
			{
				shareLayoutWizardViewModel.ShowFirstStep();
				// The retry resets the wizard to its first step and returns whatever result the
				// reopened flyout ends with, which may again be Close and clear the cache.
				return await ShowFlyout(shareLayoutWizardViewModel, flyoutRectangle);
			}

			// Any error-flyout result other than TryAgain ends the share with Cancel.
			return FlyoutResult.Cancel;
		}
		
		/// <summary>
		/// SHA-256 over the UTF-8 bytes of the string, always 32 bytes.
		/// </summary>
		private static byte[] GetHash(string inputString)
		{
			using (SHA256 algorithm = SHA256.Create())
			{
				return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
			}
		}

		private static string GetHashString(string inputString)
		{
			var sb = new StringBuilder();
			foreach (var b in GetHash(inputString))
			{
				// Two uppercase hex digits per byte, so the hash string is 64 characters; a byte
				// of 10 becomes "0A".
				sb.Append(b.ToString("X2"));
			}

			return sb.ToString();
		}
	}
}
