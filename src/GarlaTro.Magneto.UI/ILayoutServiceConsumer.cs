/*
 * Request events that largely mirror ILayoutService's operations, each carrying the same UiKey
 * values or an argument object. The one method, SetLayoutActionsEnabled, pushes a flag
 * corresponding to ILayoutService.AreLayoutActionsEnabled.
 */
using System;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.UI
{
    public interface ILayoutServiceConsumer
    {
        event Action<UiKey> ActivateWindowRequest;
        event Action<UiKey> ToggleTopmostRequest;
        event Action<UiKey> SaveWindowRequest;
        event Action<RemoveWindowArgs> RemoveWindowRequest;
        event Action SaveWorkspaceRequest;
        event Action<UiKey> RevertToSavedLayoutRequest;
        event Action<UiKey> ConfirmExitRequest;
        event Action<UiKey> ShareLayoutRequest;
        event Action<ShareTabArgs> ShareTabRequest;
        event Action<LayoutChoice> SaveLayoutChoiceRequest;
        /// <summary>
        /// Carries the window key, a string and a callback taking a string, where
        /// ILayoutService.RenameWindow instead returns Task&lt;string&gt;.
        /// </summary>
        event Action<UiKey, string, Action<string>> WindowRenameRequest;
        event Action<UiKey> PinWindowRequest;
        event Action<UiKey> UnpinWindowRequest;
        event Action CloseAllViewsRequest;
        void SetLayoutActionsEnabled(bool enabled);

        /// <summary>
        /// The first key is nullable, matching the nullable layoutId of
        /// ILayoutService.SwitchLayout.
        /// </summary>
        event Action<UiKey?, UiKey> SwitchLayoutRequest;
        event Action<RemoveLayoutArgs> RemoveLayoutRequest;
        event Action<UiKey, UiKey> RenameLayoutRequest;
        event Action<UiKey, UiKey> SaveAsLayoutRequest;
        event Action<UiKey> OpenLayoutHistoryRequest;
    }
}
