/*
 * Settles on a window title, asking the user only when told to or when the requested title cannot
 * be claimed. Execute runs on the UI scheduler. When forced, it opens the dialog without a
 * conflict message. Otherwise it tries to claim the title in the saved or running registry and
 * opens the conflict dialog if the title is blank or the claim fails. Every title accepted in the
 * dialog goes back through the same claim step, so the dialog repeats until a title is claimed or
 * the user cancels or closes it, which yields null.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
using GarlaTro.Magneto.RemoteTabs.Host.ViewModel;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.Flyout;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    internal class RenameWindowCommand : IRenameWindowCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<RenameWindowCommand>();
        private readonly IWindowRenameFlyoutViewModelFactory _flyoutViewModelFactory;
        private readonly IWindowsTitleRegistry _windowsTitleRegistry;
        private readonly IFlyoutFactory _flyoutFactory;
        private readonly TaskFactory _uiTaskFactory;

        public RenameWindowCommand(IWindowRenameFlyoutViewModelFactory flyoutViewModelFactory,
            IWindowsTitleRegistry windowsTitleRegistry, IFlyoutFactory flyoutFactory, TaskFactory uiTaskFactory)
        {
            _flyoutViewModelFactory = flyoutViewModelFactory;
            _windowsTitleRegistry = windowsTitleRegistry;
            _flyoutFactory = flyoutFactory;
            _uiTaskFactory = uiTaskFactory;
        }

        public Task<string> Execute(UiKey windowId, string title, IWindow parentWindow, bool forceUserDialog,
            bool isSaved)
        {
            // Both branches return a task, so Unwrap on the UI scheduler gives a single task that
            // carries the final title.
            return _uiTaskFactory.StartNew(() => forceUserDialog
                    ? ShowRenameDialog(windowId, title, parentWindow, isSaved, hasConflict: false)
                    : RequestUniqueWindowTitle(windowId, title, parentWindow, isSaved))
                .Unwrap(_uiTaskFactory.Scheduler);
        }

        private Task<string> RequestUniqueWindowTitle(UiKey windowId, string title, IWindow parentWindow,
            bool isSaved)
        {
            // A blank title is never offered to the registry and goes straight to the conflict
            // dialog.
            if (!string.IsNullOrWhiteSpace(title) && TrySetTitle(windowId, title, isSaved))
            {
                Logger.InfoFormat("Applying new window name ('{0}') for window {1}", title, windowId);
                return Task.FromResult(title);
            }

            Logger.InfoFormat("Title '{0}' is not unique for window {1}. Asking user to change it", title, windowId);
            return ShowRenameDialog(windowId, title, parentWindow, isSaved, hasConflict: true);
        }

        /// <summary>
        /// isSaved decides whether the title is claimed among saved windows or among running
        /// windows.
        /// </summary>
        private bool TrySetTitle(UiKey windowId, string title, bool isSaved)
        {
            if (isSaved)
            {
                return _windowsTitleRegistry.TrySetSaved(windowId, title);
            }

            return _windowsTitleRegistry.TrySetRunning(windowId, title);
        }

        private Task<string> ShowRenameDialog(UiKey windowId, string title, IWindow parentWindow, bool isSaved,
            bool hasConflict)
        {
            // The registry supplies a unique name for this window. The view model receives both
            // that name and the requested title, plus a validation delegate scoped to this window
            // id.
            var uniqueName = _windowsTitleRegistry.GetUniqueName(windowId, title);
            var vm = new WindowRenameFlyoutVm(
                uniqueName,
                title,
                t => _windowsTitleRegistry.IsValid(windowId, t),
                hasConflict);

            // The subtitle tells the user whether the dialog opened because of a name clash or
            // because it was requested.
            var subTitle = hasConflict ? "This view name already exists" : "Rename view";

            var flyoutViewModel = _flyoutViewModelFactory.CreateWindowRenameFlyout(vm, subTitle);
            return _flyoutFactory.Create(flyoutViewModel)
                .ShowAsync(parentWindow)
                .ContinueWith(t =>
                {
                    // Cancel and Close end the process with a null title, which means no rename.
                    FlyoutResult result = t.Result;
                    if (result.Equals(FlyoutResult.Cancel) || result.Equals(FlyoutResult.Close))
                    {
                        Logger.InfoFormat("Rename cancelled for window {0}", windowId);
                        return Task.FromResult<string>(null);
                    }
                    // The entered title goes back through the claim step. If it is taken too, the
                    // conflict dialog opens again.
                    return RequestUniqueWindowTitle(windowId, vm.WindowTitle, parentWindow, isSaved);
                }, _uiTaskFactory.Scheduler)
                .Unwrap(_uiTaskFactory.Scheduler);
        }
    }
}
