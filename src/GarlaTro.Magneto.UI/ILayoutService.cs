/*
 * Operations on windows, tabs and layouts, each addressed by UiKey. Window actions take the
 * window's key, while exit, reset, sharing and layout actions take an owner or active window key.
 * Removals return Tasks, and RenameWindow returns a Task that yields a string.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI
{
    public interface ILayoutService
    {
        Task RemoveWindow(UiKey windowId);
        void ToggleTopmost(UiKey windowId);
        void ActivateWindow(UiKey windowId);
        void SaveWindow(UiKey windowId);
        void SaveWorkspace();
        void ConfirmExit(UiKey ownerWindowId);
        void ResetToSavedLayout(UiKey ownerWindowId);
        void ShareLayout(UiKey ownerWindowId);
        void ShareTab(UiKey activeWindowId);
        /// <summary>
        /// Overload that names both the owner window and a specific tab, where the other overload
        /// takes only the active window.
        /// </summary>
        void ShareTab(UiKey ownerWindowKey, UiKey tabKey);
        bool AreLayoutActionsEnabled { get; }
        void SaveLayoutChoice(LayoutChoice localChoice);
        Task<string> RenameWindow(UiKey windowId, string title);
        void PinWindow(UiKey windowId);
        void UnpinWindow(UiKey windowId);
        void CloseAllViews();
        /// <summary>
        /// layoutId is nullable here, unlike the other layout operations, which require a key.
        /// </summary>
        void SwitchLayout(UiKey? layoutId, UiKey activeWindowId);
        Task RemoveLayout(UiKey layoutId, UiKey activeWindowId);
        void RenameLayout(UiKey layoutId, UiKey activeWindowId);
        void SaveAsLayout(UiKey layoutId, UiKey activeWindowId);
        void OpenLayoutHistory(UiKey layoutId);
    }
}
