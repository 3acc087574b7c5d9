/*
 * Turns window and layout commands into events: each public method raises a matching request
 * event, and whatever subscribes carries the command out. Saving, removing, sharing and resetting
 * are gated by a flag that starts false and is set through SetLayoutActionsEnabled. While it is
 * false, those calls log a warning and raise nothing. Window removal, layout removal and renaming
 * return tasks that a subscriber completes through the argument object or a callback. The small
 * argument classes carry the keys and completion sources between caller and subscriber.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Modularity;

namespace GarlaTro.Magneto.UI
{
    /// <summary>
    /// Passed to RemoveWindowRequest subscribers. The task in Operation completes only when
    /// CompleteOperation is called.
    /// </summary>
    public class RemoveWindowArgs
    {
        private readonly UiKey _windowId;
        /// <summary>
        /// Unit stands in for "no value": the task only signals that the removal finished.
        /// </summary>
        private readonly TaskCompletionSource<Unit>_operationCompletionSource;

        public RemoveWindowArgs(UiKey windowId)
        {
            _windowId = windowId;
            _operationCompletionSource = new TaskCompletionSource<Unit>();
        }

        public UiKey WindowId => _windowId;

        public Task Operation => _operationCompletionSource.Task;

        /// <summary>
        /// TrySetResult makes repeated calls harmless, because only the first one completes the
        /// task.
        /// </summary>
        public void CompleteOperation()
        {
            _operationCompletionSource.TrySetResult(Unit.Default);
        }

    }

    /// <summary>
    /// Works like RemoveWindowArgs, but also carries the window the layout removal was started
    /// from.
    /// </summary>
    public class RemoveLayoutArgs
    {
        private readonly UiKey _layoutId;
        private readonly UiKey _activeWindowId;
        private readonly TaskCompletionSource<Unit> _operationCompletionSource;

        public RemoveLayoutArgs(UiKey layoutId, UiKey activeWindowId)
        {
            _layoutId = layoutId;
            _activeWindowId = activeWindowId;
            _operationCompletionSource = new TaskCompletionSource<Unit>();
        }

        public UiKey LayoutId => _layoutId;

        public UiKey ActiveWindowId => _activeWindowId;

        public Task Operation => _operationCompletionSource.Task;

        public void CompleteOperation()
        {
            _operationCompletionSource.TrySetResult(Unit.Default);
        }
    }

    /// <summary>
    /// Identifies one tab by its own key and the key of the window that owns it.
    /// </summary>
    public class ShareTabArgs
    {
        public ShareTabArgs(UiKey ownerWindowKey, UiKey tabKey)
        {
            OwnerWindowKey = ownerWindowKey;
            TabKey = tabKey;
        }

        public UiKey OwnerWindowKey { get; private set; }
        public UiKey TabKey { get; private set; }
    }

    /// <summary>
    /// An immutable set of options for the layout menu, fixed at construction.
    /// </summary>
    internal class LayoutMenuDescriptor : ILayoutMenuDescriptor
    {
        public LayoutMenuDescriptor(bool isSecondaryAccount, bool showRunningWindows, LayoutChoice initialLayoutChoice)
        {
            IsSecondaryAccount = isSecondaryAccount;
            ShowRunningWindows = showRunningWindows;
            InitialLayoutChoice = initialLayoutChoice;
        }

        public bool IsSecondaryAccount { get; private set; }

        public bool ShowRunningWindows { get; private set; }

        public LayoutChoice InitialLayoutChoice { get; private set; }
    }

    /// <summary>
    /// Holds no window state of its own. The repository is used only to look up the active tab when
    /// ShareTab is given just a window key.
    /// </summary>
    internal sealed class LayoutServiceBridge : ILayoutService,
                                                ILayoutServiceConsumer
    {
        private static readonly ILog Logger = LogManager.GetLogger<LayoutServiceBridge>();
        private readonly IUiRepository _uiRepository;

        public LayoutServiceBridge(IUiRepository uiRepository)
        {
            _uiRepository = uiRepository;
        }

        #region IWindowService

        /// <summary>
        /// Every event starts with an empty delegate, so raising one with no subscribers does
        /// nothing instead of throwing.
        /// </summary>
        public event Action<UiKey> ActivateWindowRequest = delegate { };
        public event Action<UiKey> ToggleTopmostRequest = delegate { };
        public event Action<UiKey> SaveWindowRequest = delegate { };
        public event Action<RemoveWindowArgs> RemoveWindowRequest = delegate { };
        public event Action SaveWorkspaceRequest = delegate { };
        public event Action<UiKey> RevertToSavedLayoutRequest = delegate { };
        public event Action<UiKey> ConfirmExitRequest = delegate { };
        public event Action<UiKey> ShareLayoutRequest = delegate { };
        public event Action<ShareTabArgs> ShareTabRequest = delegate { };
        public event Action<LayoutChoice> SaveLayoutChoiceRequest = delegate { };
        public event Action<UiKey, string, Action<string>> WindowRenameRequest = delegate { };
        public event Action<UiKey> PinWindowRequest = delegate { };
        public event Action<UiKey> UnpinWindowRequest = delegate { };
        public event Action CloseAllViewsRequest = delegate { };
        public event Action<UiKey?, UiKey> SwitchLayoutRequest = delegate { };
        public event Action<RemoveLayoutArgs> RemoveLayoutRequest = delegate { };
        public event Action<UiKey, UiKey> RenameLayoutRequest = delegate { };
        public event Action<UiKey, UiKey> SaveAsLayoutRequest = delegate { };
        public event Action<UiKey> OpenLayoutHistoryRequest = delegate { };

        public void ToggleTopmost(UiKey windowId)
        {
            ToggleTopmostRequest(windowId);
        }

        public void ActivateWindow(UiKey windowId)
        {
            ActivateWindowRequest(windowId);
        }

        public Task RemoveWindow(UiKey windowId)
        {
            var args = new RemoveWindowArgs(windowId);

            // Completing the task before returning keeps callers that await a disabled removal
            // from waiting forever.
            if (!AreLayoutActionsEnabled)
            {
                Logger.Warn($"{nameof(RemoveWindow)} is called, but {nameof(AreLayoutActionsEnabled)} is false");
                args.CompleteOperation();
                return args.Operation;
            }

            // The returned task stays pending until a subscriber calls args.CompleteOperation.
            RemoveWindowRequest(args);
            return args.Operation;
        }

        public void SaveWindow(UiKey windowId)
        {
            if (!AreLayoutActionsEnabled)
            {
                Logger.Warn($"{nameof(SaveWindow)} is called, but {nameof(AreLayoutActionsEnabled)} is false");
                return;
            }

            SaveWindowRequest(windowId);
        }

        public void SaveWorkspace()
        {
            if (!AreLayoutActionsEnabled)
            {
                Logger.Warn($"{nameof(SaveWorkspace)} is called, but {nameof(AreLayoutActionsEnabled)} is false");
                return;
            }

            SaveWorkspaceRequest();
        }

        public void ConfirmExit(UiKey ownerWindowId)
        {
            ConfirmExitRequest(ownerWindowId);
        }

        public void ResetToSavedLayout(UiKey ownerWindowId)
        {
            if (!AreLayoutActionsEnabled)
            {
                Logger.Warn($"{nameof(ResetToSavedLayout)} is called, but {nameof(AreLayoutActionsEnabled)} is false");
                return;
            }

            RevertToSavedLayoutRequest(ownerWindowId);
        }

        public void ShareLayout(UiKey ownerWindowId)
        {
            if (!AreLayoutActionsEnabled)
            {
                Logger.Warn($"{nameof(ShareLayout)} is called, but {nameof(AreLayoutActionsEnabled)} is false");
                return;
            }

            ShareLayoutRequest(ownerWindowId);
        }

        public void ShareTab(UiKey ownerWindowKey, UiKey tabKey)
        {
            if (!AreLayoutActionsEnabled)
            {
                Logger.Warn($"{nameof(ShareTab)} is called, but {nameof(AreLayoutActionsEnabled)} is false");
                return;
            }

            ShareTabRequest(new ShareTabArgs(ownerWindowKey, tabKey));
        }

        // shares the active tab in the active window
        public void ShareTab(UiKey activeWindowId)
        {
            if (!AreLayoutActionsEnabled)
            {
                Logger.Warn($"{nameof(ShareTab)} is called, but {nameof(AreLayoutActionsEnabled)} is false");
                return;
            }

            // Shares only when the key resolves to a window controller and that window is itself
            // active.
            if (_uiRepository.TryResolveController(activeWindowId, out IMagnetoWindowComponent activeWindowComponent) &&
                activeWindowComponent.IsActive)
            {
                // Takes the first active child. If several children are marked active, the later
                // ones are ignored.
                var activeTabComponent = activeWindowComponent.Children.FirstOrDefault(tab => tab.IsActive);
                if (activeTabComponent != null)
                {
                    ShareTabRequest(new ShareTabArgs(activeWindowId, activeTabComponent.ComponentKey));
                    return;
                }
            }

            // Reached both when the window is missing or inactive and when it has no active tab.
            // In either case no share event is raised.
            Logger.InfoFormat("No active tabs found for windowId: {0}", activeWindowId);
        }

        public void SaveLayoutChoice(LayoutChoice localChoice)
        {
            // The doubled braces survive interpolation as the literal "{0}", which InfoFormat then
            // fills. For example, the message template becomes "Setting LayoutChoice to: {0}".
            Logger.InfoFormat($"Setting {nameof(LayoutChoice)} to: {{0}}", localChoice);
            SaveLayoutChoiceRequest(localChoice);
        }

        /// <summary>
        /// Defaults to false, so every gated action is refused until SetLayoutActionsEnabled(true)
        /// is called.
        /// </summary>
        public bool AreLayoutActionsEnabled { get; private set; }

        public void SetLayoutActionsEnabled(bool enabled)
        {
            Logger.InfoFormat($"Setting {nameof(AreLayoutActionsEnabled)} to: {{0}}", enabled);
            AreLayoutActionsEnabled = enabled;
        }

        /// <summary>
        /// Not gated by AreLayoutActionsEnabled.
        /// </summary>
        public Task<string> RenameWindow(UiKey windowId, string title)
        {
            var tcs = new TaskCompletionSource<string>();
            // The subscriber reports the title it settled on through the callback, and that value
            // becomes the task result. Only the first callback counts, and the task never
            // completes if no subscriber calls back.
            WindowRenameRequest(windowId, title, uniqueTitle => { tcs.TrySetResult(uniqueTitle); });
            return tcs.Task;
        }

        public void PinWindow(UiKey windowId)
        {
            Logger.InfoFormat("Pin window: {0}", windowId);
            PinWindowRequest(windowId);
        }

        public void UnpinWindow(UiKey windowId)
        {
            Logger.InfoFormat("Unpin window: {0}", windowId);
            UnpinWindowRequest(windowId);
        }

        public void CloseAllViews()
        {
            Logger.Info("Close all views");
            CloseAllViewsRequest();
        }

        /// <summary>
        /// layoutId may be null. It is logged and forwarded unchanged.
        /// </summary>
        public void SwitchLayout(UiKey? layoutId, UiKey activeWindowId)
        {
            Logger.InfoFormat("Switch layout to '{0}'", layoutId);
            SwitchLayoutRequest(layoutId, activeWindowId);
        }

        /// <summary>
        /// Unlike RemoveWindow, this call is not gated by AreLayoutActionsEnabled. Its task
        /// completes only when a subscriber calls CompleteOperation on the args.
        /// </summary>
        public Task RemoveLayout(UiKey layoutId, UiKey activeWindowId)
        {
            Logger.InfoFormat("Remove layout '{0}'", layoutId);
            var args = new RemoveLayoutArgs(layoutId, activeWindowId);
            RemoveLayoutRequest(args);
            return args.Operation;
        }

        /// <summary>
        /// Like SaveAsLayout and OpenLayoutHistory, this only logs and forwards the keys, with no
        /// gating or lookup.
        /// </summary>
        public void RenameLayout(UiKey layoutId, UiKey activeWindowId)
        {
            Logger.InfoFormat("Rename layout '{0}'", layoutId);
            RenameLayoutRequest(layoutId, activeWindowId);
        }

        public void SaveAsLayout(UiKey layoutId, UiKey activeWindowId)
        {
            Logger.InfoFormat("Save As layout '{0}'", layoutId);
            SaveAsLayoutRequest(layoutId, activeWindowId);
        }

        public void OpenLayoutHistory(UiKey layoutId)
        {
            Logger.InfoFormat("Open layout history for layout '{0}'", layoutId);
            OpenLayoutHistoryRequest(layoutId);
        }

        #endregion
    }
}
