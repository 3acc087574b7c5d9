/*
 * Saves a layout as a renamed copy. Execute reads the layout's current name under the workspace
 * lock and shows a rename flyout on the UI scheduler with a suggested unique name. It continues
 * only when the user enters a non-blank name that differs from the current one. The copy is
 * created through the remote client service, which returns the new layout's key, and the new key
 * and name are added to the state's layouts. If the copied layout was the current one, the copy
 * becomes current and the save command persists the workspace.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.Magneto.UI.TitleRegistry;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Windows;
#endregion

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class SaveAsLayoutCommand : ISaveAsLayoutCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<SaveAsLayoutCommand>();

        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly TaskFactory _uiTaskFactory;
        private readonly IFlyoutFactory _flyoutFactory;
        private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
        private readonly ILayoutsTitleRegistry _layoutsTitleRegistry;
        private readonly IWorkspaceClientService _workspaceClientService;
        private readonly ISaveCommand _saveCommand;

        public SaveAsLayoutCommand(
            TaskScheduler backgroundTaskScheduler,
            TaskFactory uiTaskFactory,
            IFlyoutFactory flyoutFactory,
            IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
            ILayoutsTitleRegistry layoutsTitleRegistry,
            IWorkspaceClientService workspaceClientService,
            ISaveCommand saveCommand)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiTaskFactory = uiTaskFactory;
            _flyoutFactory = flyoutFactory;
            _workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
            _layoutsTitleRegistry = layoutsTitleRegistry;
            _workspaceClientService = workspaceClientService;
            _saveCommand = saveCommand;
        }

        public async Task Execute(UiKey layoutId, IWindow parentWindow, IWorkspaceManagerState state)
        {
            var currentLayoutName = GetLayoutName(layoutId, state);
            var newLayoutName = await ShowSaveAsDialog(layoutId, parentWindow, currentLayoutName);

            // An unchanged name leaves nothing to do. For example, with current name "Main" and an
            // entered "Main", no copy is made, and a cancelled flyout's null is skipped too.
            if (!string.IsNullOrWhiteSpace(newLayoutName) && currentLayoutName != newLayoutName)
            {
                await SaveAsLayout(layoutId, newLayoutName, state);
            }
        }

        private async Task<string> ShowSaveAsDialog(UiKey layoutId, IWindow parentWindow, string currentLayoutName)
        {
            // Validation and the suggested name are computed for a fresh random key instead of
            // layoutId, so the new name is checked as if for a separate layout.
            var randomId = UiKey.Create(Guid.NewGuid());
            Func<string, bool> validateFunc = t => _layoutsTitleRegistry.IsValid(randomId, t);
            var suggestedLayoutName = _layoutsTitleRegistry.GetUniqueName(randomId, currentLayoutName);

            const string title = "Would you like to save this layout as a copy?";
            const string description = "After saving you can access this layout in the Layout section in the Toolbar or via the menu";

            // StartNew with an async lambda yields a task of a task, so the result is awaited
            // twice: first for the lambda to start on the UI scheduler, then for the flyout to
            // close.
            return await (await _uiTaskFactory.StartNew(async () =>
            {
                var viewModel = new LayoutRenameFlyoutVm(title, suggestedLayoutName, validateFunc, description);
                var vm = _workspaceFlyoutViewModelFactory.CreateLayoutSaveAsFlyout(viewModel);
                var result = await _flyoutFactory.Create(vm).ShowAsync(parentWindow).ConfigureAwait(false);
                // Both Cancel and Close mean no new name; null makes Execute skip the save.
                if (result.Equals(FlyoutResult.Cancel) || result.Equals(FlyoutResult.Close))
                {
                    Logger.InfoFormat("SaveAs cancelled for layout {0}", layoutId);
                    return null;
                }

                // Reads the name from the inner rename model, which the factory-built flyout model
                // wraps, so it holds what the user typed.
                return viewModel.LayoutName;
            })).ConfigureAwait(false);
        }

        private async Task SaveAsLayout(UiKey layoutId, string newLayoutName, IWorkspaceManagerState state)
        {
            bool isCurrentLayout;
            // Whether this layout is current is decided under the lock before the remote call, and
            // that value is used after the await.
            lock (state.GetWorkspaceContextSyncRoot())
            {
                var activeWorkspaceContext = state.GetActiveWorkspaceContext();
                isCurrentLayout = layoutId == activeWorkspaceContext.GetCurrentLayout().Key;
            }

            var newLayoutId = await ExecuteSavedAsInToolbar(layoutId, newLayoutName);

            // The state learns the new key only after the remote copy has returned it.
            state.UpdateLayouts(new Dictionary<UiKey, string> { { newLayoutId, newLayoutName } });
            if (isCurrentLayout == true)
            {
                // Only when the copied layout was current: the copy becomes the current layout,
                // and the save command then stores the workspace under it.
                state.SetCurrentLayout(newLayoutId, newLayoutName);
                await _saveCommand.Execute(state);
            }
        }

        private Task<UiKey> ExecuteSavedAsInToolbar(UiKey layoutId, string newLayoutName)
        {
            // Wraps the Begin/End pair in a Task on a new factory tied to the background
            // scheduler, passing the source layout key and the new name.
            return new TaskFactory(_backgroundTaskScheduler).FromAsync(
                _workspaceClientService.BeginLayoutSavedAsAsync,
                _workspaceClientService.EndLayoutSavedAsAsync,
                layoutId,
                newLayoutName,
                null);
        }

        private string GetLayoutName(UiKey layoutId, IWorkspaceManagerState state)
        {
            // Reads the name under the shared sync root because the active workspace context can
            // change on other threads.
            lock (state.GetWorkspaceContextSyncRoot())
            {
                var activeWorkspaceContext = state.GetActiveWorkspaceContext();
                return activeWorkspaceContext.GetLayoutName(layoutId);
            }
        }
    }
}
