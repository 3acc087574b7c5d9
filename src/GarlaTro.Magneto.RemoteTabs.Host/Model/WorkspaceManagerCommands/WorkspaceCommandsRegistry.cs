/*
 * Gathers workspace command objects into one registry so callers can reach any of them through a
 * single object instead of taking each as its own dependency. Every command arrives as a
 * constructor argument, is stored once, and is then read back through a property of the same
 * interface type; nothing in this class runs, combines or orders the commands. Whichever code
 * constructs it, for example a dependency injection container, must supply every argument, since
 * there are no overloads or defaults.
 */
using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands
{

    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly, and outside code sees
    /// it only as IWorkspaceCommandsRegistry.
    /// </summary>
    class WorkspaceCommandsRegistry : IWorkspaceCommandsRegistry
    {

        /// <summary>
        /// Parameters are matched by position, so a caller building this by hand must pass them in
        /// exactly this order. No argument is checked for null, so a missing command is stored as
        /// null and fails only when a caller later dereferences that property.
        /// </summary>
        public WorkspaceCommandsRegistry(
            IOpenWindowCommand openWindowCommand,
            IRunUnloadedWindowCommand runUnloadedWindowCommand,
            ISaveCommand saveCommand,
            IExitCommand exitCommand,
            IShowRibbonWindowCommand showRibbonWindowCommand,
            IOpenAreaCommand openAreaCommand,
            IOpenNewTabCommand openNewTabCommand,
            ISaveWindowCommand saveWindowCommand,
            ICollectRunningLayoutCommand collectRunningLayoutCommand,
            IShareLayoutCommand shareLayoutCommand,
            IWindowDropInCommand windowDropInCommand,
            IWindowDropOutCommand windowDropOutCommand,
            ICloseAllWindowsCommand closeAllWindowsCommand,
            IUpdatePinnedStateCommand updatePinnedStateCommand,
            IRenameWindowCommand renameWindowCommand,
            IExitWorkspaceWithConfirmationCommand exitWorkspaceWithConfirmationCommand,
            IRevertToSavedLayoutCommand revertToSavedLayoutCommand,
            IRemoveWindowWithConfirmationCommand removeWindowWithConfirmationCommand,
            IRemoveWindowsWithoutConfirmationCommand removeWindowsWithoutConfirmationCommand,
            IWindowCloseWithConfirmationCommand windowCloseWithConfirmationCommand,
            ITabCloseCommand tabCloseCommand,
            ICloseWorkspaceCommand closeWorkspaceCommand,
            IRemoveSavedWindowCommand removeSavedWindowCommand,
            IDiscardAndCloseWindowCommand discardAndCloseWindowCommand,
            IGetWhatsNewListCommand getWhatsNewListCommand,
            IMarkWhatsNewAsReadCommand markWhatsNewAsReadCommand,
            ILoadWhatsNewImageCommand getWhatsNewImageCommand,
            IRemoveLayoutWithConfirmationCommand removeLayoutWithConfirmationCommand,
            IRenameLayoutCommand renameLayoutCommand,
            ISaveAsLayoutCommand saveAsLayoutCommand,
            ICloseOtherTabsCommand closeOtherTabsCommand
            )
        {
            // Each assignment copies one parameter into its property. Adding a command means
            // adding a parameter, this assignment and a matching property together, or the new
            // property stays null.
            OpenWindowCommand = openWindowCommand;
            RunUnloadedWindowCommand = runUnloadedWindowCommand;
            SaveCommand = saveCommand;
            ExitCommand = exitCommand;
            ShowRibbonWindowCommand = showRibbonWindowCommand;
            OpenAreaCommand = openAreaCommand;
            OpenNewTabCommand = openNewTabCommand;
            SaveWindowCommand = saveWindowCommand;
            CollectRunningLayoutCommand = collectRunningLayoutCommand;
            ShareLayoutCommand = shareLayoutCommand;
            WindowDropInCommand = windowDropInCommand;
            WindowDropOutCommand = windowDropOutCommand;
            CloseAllWindowsCommand = closeAllWindowsCommand;
            UpdatePinnedStateCommand = updatePinnedStateCommand;
            RenameWindowCommand = renameWindowCommand;
            ExitWorkspaceWithConfirmationCommand = exitWorkspaceWithConfirmationCommand;
            RevertToSavedLayoutCommand = revertToSavedLayoutCommand;
            RemoveWindowWithConfirmationCommand = removeWindowWithConfirmationCommand;
            RemoveWindowsWithoutConfirmationCommand = removeWindowsWithoutConfirmationCommand;
            WindowCloseWithConfirmationCommand = windowCloseWithConfirmationCommand;
            TabCloseCommand = tabCloseCommand;
            CloseWorkspaceCommand = closeWorkspaceCommand;
            RemoveSavedWindowCommand = removeSavedWindowCommand;
            DiscardAndCloseWindowCommand = discardAndCloseWindowCommand;
            GetWhatsNewListCommand = getWhatsNewListCommand;
            MarkWhatsNewAsReadCommand = markWhatsNewAsReadCommand;
            // The parameter is named getWhatsNewImageCommand but has type
            // ILoadWhatsNewImageCommand and fills LoadWhatsNewImageCommand, so renaming one side
            // does not rename the other.
            LoadWhatsNewImageCommand = getWhatsNewImageCommand;
            RemoveLayoutWithConfirmationCommand = removeLayoutWithConfirmationCommand;
            RenameLayoutCommand = renameLayoutCommand;
            SaveAsLayoutCommand = saveAsLayoutCommand;
            CloseOtherTabsCommand = closeOtherTabsCommand;
        }

        /// <summary>
        /// Every property has a private setter, and the constructor is the only code that sets it,
        /// so each reference stays fixed for the life of the registry. State is shared with any
        /// holder of the same command instance, since only the reference is stored here.
        /// </summary>
        public IOpenWindowCommand OpenWindowCommand { get; private set; }

        public IRunUnloadedWindowCommand RunUnloadedWindowCommand { get; private set; }

        public ISaveCommand SaveCommand { get; private set; }

        public IExitCommand ExitCommand { get; private set; }

        public IShowRibbonWindowCommand ShowRibbonWindowCommand { get; private set; }

        public IOpenAreaCommand OpenAreaCommand { get; private set; }

        public IOpenNewTabCommand OpenNewTabCommand { get; private set; }

        public ISaveWindowCommand SaveWindowCommand { get; private set; }

        public ICollectRunningLayoutCommand CollectRunningLayoutCommand { get; private set; }

        public IShareLayoutCommand ShareLayoutCommand { get; private set; }

        /// <summary>
        /// The drop-in and drop-out commands are kept as two separate objects, so a caller must
        /// pick the right one rather than passing a direction flag.
        /// </summary>
        public IWindowDropInCommand WindowDropInCommand { get; private set; }

        public IWindowDropOutCommand WindowDropOutCommand { get; private set; }

        public ICloseAllWindowsCommand CloseAllWindowsCommand { get; private set; }

        public IUpdatePinnedStateCommand UpdatePinnedStateCommand { get; private set; }

        public IRenameWindowCommand RenameWindowCommand { get; private set; }

        /// <summary>
        /// Several commands come in confirmation variants. ExitWorkspaceWithConfirmationCommand is
        /// kept apart from ExitCommand, so both stay reachable and the caller chooses which one
        /// applies.
        /// </summary>
        public IExitWorkspaceWithConfirmationCommand ExitWorkspaceWithConfirmationCommand { get; private set; }

        public IRevertToSavedLayoutCommand RevertToSavedLayoutCommand { get; private set; }

        public IRemoveWindowWithConfirmationCommand RemoveWindowWithConfirmationCommand { get; private set; }

        /// <summary>
        /// This is the only command here named as removing several windows without confirmation.
        /// Its single-window counterpart with confirmation sits just above as a separate property.
        /// </summary>
        public IRemoveWindowsWithoutConfirmationCommand RemoveWindowsWithoutConfirmationCommand { get; private set; }

        public IWindowCloseWithConfirmationCommand WindowCloseWithConfirmationCommand { get; private set; }

        public ITabCloseCommand TabCloseCommand { get; private set; }

        public ICloseWorkspaceCommand CloseWorkspaceCommand { get; private set; }

        public IRemoveSavedWindowCommand RemoveSavedWindowCommand { get; private set; }

        public IDiscardAndCloseWindowCommand DiscardAndCloseWindowCommand { get; private set; }
        /// <summary>
        /// This property and the next two make up the what's-new group: list, mark as read and load
        /// image. Each is independent here, so any order of use depends on the callers.
        /// </summary>
        public IGetWhatsNewListCommand GetWhatsNewListCommand { get; private set; }

        public IMarkWhatsNewAsReadCommand MarkWhatsNewAsReadCommand { get; private set; }

        public ILoadWhatsNewImageCommand LoadWhatsNewImageCommand { get; private set; }

        /// <summary>
        /// The layout commands here (remove with confirmation, rename, save as) sit beside the
        /// earlier collect, share and revert layout commands. They are grouped only by where they
        /// are declared.
        /// </summary>
        public IRemoveLayoutWithConfirmationCommand RemoveLayoutWithConfirmationCommand { get; private set; }

        public IRenameLayoutCommand RenameLayoutCommand { get; private set; }

        public ISaveAsLayoutCommand SaveAsLayoutCommand { get; private set; }

        /// <summary>
        /// This is the last property. Its position matches the final constructor parameter, which
        /// keeps assignment and declaration order in step.
        /// </summary>
        public ICloseOtherTabsCommand CloseOtherTabsCommand { get; private set; }
    }
}
