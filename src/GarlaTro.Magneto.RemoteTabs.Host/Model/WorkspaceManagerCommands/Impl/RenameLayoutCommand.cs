/*
 * Renames a layout through a dialog. Execute reads the current name under the workspace sync root
 * and shows the rename flyout on the UI thread. It then applies the result only when the name is
 * not blank and differs from the current one. Applying a name passes it through the layouts title
 * registry, writes the resulting name into the active workspace context and refreshes the menu
 * under the sync root. It then notifies the client service with that same name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.UI.TitleRegistry;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class RenameLayoutCommand : IRenameLayoutCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<RenameLayoutCommand>();
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly TaskFactory _uiTaskFactory;
        private readonly IFlyoutFactory _flyoutFactory;
        private readonly IWorkspaceFlyoutViewModelFactory _workspaceFlyoutViewModelFactory;
        private readonly ILayoutsTitleRegistry _layoutsTitleRegistry;
        private readonly IWorkspaceClientService _workspaceClientService;

        public RenameLayoutCommand(TaskScheduler backgroundTaskScheduler, TaskFactory uiTaskFactory,
            IFlyoutFactory flyoutFactory, IWorkspaceFlyoutViewModelFactory workspaceFlyoutViewModelFactory,
            ILayoutsTitleRegistry layoutsTitleRegistry, IWorkspaceClientService workspaceClientService)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _uiTaskFactory = uiTaskFactory;
            _flyoutFactory = flyoutFactory;
            _workspaceFlyoutViewModelFactory = workspaceFlyoutViewModelFactory;
            _layoutsTitleRegistry = layoutsTitleRegistry;
            _workspaceClientService = workspaceClientService;
        }

        public async Task Execute(UiKey layoutId, IWindow parentWindow, IWorkspaceManagerState state)
        {
            string currentLayoutName = GetLayoutName(layoutId, state);
            var newLayoutName = await ShowRenameDialog(layoutId, parentWindow, currentLayoutName);
            // A cancelled dialog yields null, which is skipped here just like a blank name. For
            // example, if the current name is "Main" and the user submits "Main" unchanged,
            // nothing is renamed.
            if (!string.IsNullOrWhiteSpace(newLayoutName) && currentLayoutName != newLayoutName)
            {
                RenameLayout(layoutId, newLayoutName, state);
            }
        }

        private async Task<string> ShowRenameDialog(UiKey layoutId, IWindow parentWindow, string currentLayoutName)
        {
            // StartNew with an async lambda returns a task of a task. The first await yields the
            // inner task, and the second await yields the dialog's string result.
            return await await _uiTaskFactory.StartNew(async () =>
            {
                var vm = new ViewModel.LayoutRenameFlyoutVm("Please provide a new name for the layout",
                    currentLayoutName, t => _layoutsTitleRegistry.IsValid(layoutId, t));

                var flyoutViewModel = _workspaceFlyoutViewModelFactory.CreateLayoutRenameFlyout(vm);
                // ConfigureAwait(false) lets the rest of the lambda, including the read of
                // vm.LayoutName, run off the UI thread.
                var result = await _flyoutFactory.Create(flyoutViewModel).ShowAsync(parentWindow).ConfigureAwait(false);
                // Cancel and Close both mean no rename and return null. Any other result returns
                // the name entered in the view model.
                if (result.Equals(FlyoutResult.Cancel) || result.Equals(FlyoutResult.Close))
                {
                    Logger.InfoFormat("Rename cancelled for layout {0}", layoutId);
                    return null;
                }

                return vm.LayoutName;
            }).ConfigureAwait(false);
        }
        
        private void RenameLayout(UiKey layoutId, string newLayoutName, IWorkspaceManagerState state)
        {
            // The value returned by CoerceAndSetTitle replaces the user's input. This keeps the
            // context and the client notification in line with what the registry stored.
            newLayoutName = _layoutsTitleRegistry.CoerceAndSetTitle(layoutId, newLayoutName);
            lock (state.GetWorkspaceContextSyncRoot())
            {
                WorkspaceContext workspaceContext = state.GetActiveWorkspaceContext();
                // UpdateLayouts takes a map, so the single rename is wrapped in a one-entry
                // dictionary.
                workspaceContext.UpdateLayouts(new Dictionary<UiKey, string> { { layoutId, newLayoutName } });
                workspaceContext.RefreshWorkspaceMenu();
            }

            _workspaceClientService.LayoutNameUpdated(layoutId, newLayoutName);
        }

        /// <summary>
        /// The name is read under the same lock that guards writes to the workspace context.
        /// </summary>
        private string GetLayoutName(UiKey layoutId, IWorkspaceManagerState state)
        {
            lock (state.GetWorkspaceContextSyncRoot())
            {
                return state.GetActiveWorkspaceContext().GetLayoutName(layoutId);
            }
        }
    }
}
