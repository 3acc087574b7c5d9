using System;
using System.Collections.Generic;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Contracts.Modularity.Controllers
{
    /// <summary>
    /// Controller of a window component that holds tabs and can be merged into or split from other
    /// windows.
    /// </summary>
    public interface IMagnetoWindowComponentController : IController
    {
        /// <summary>
        /// Keys of the tabs currently hosted by this window.
        /// </summary>
        IEnumerable<UiKey> TabIds { get; }
        bool HasTab(UiKey tabId);
        string GetTitle();

        /// <summary>
        /// Window component has been dropped in the another window component.
        /// </summary>
        /// <remarks>
        /// <para>
        /// After this event occur window component and all its children components will be 
        /// released and when all event handlers will be invoked for this event, DropOut event 
        /// handlers will be called for the list of child components passed as an event parameter.
        /// </para>
        /// </remarks>
        event EventHandler<DropWindowEventArgs> WindowDroppedIn;

        /// <summary>
        /// Window component has been dropped out of the another window component.
        /// </summary>
        event EventHandler<DropWindowEventArgs> WindowDroppedOut;

        /// <summary>
        /// Handle window dropped in.
        /// </summary>
        /// <remarks>
        /// Receiver of this call should fire <see cref="WindowDroppedIn"/> event.
        /// </remarks>
        /// <param name="droppedInWindowKey">Key of the window that has been dropped in the other window.</param>
        void OnWindowDropIn(UiKey droppedInWindowKey, UiKey[] movedTabIds);

        /// <summary>
        /// Handle window dropped out.
        /// </summary>
        /// <remarks>
        /// Receiver of this call should fire <see cref="WindowDroppedOut"/> event.
        /// </remarks>
        /// <param name="droppedOutWindowKey">Key of the window that has been dropped out from the other window.</param>
        void OnWindowDropOut(UiKey droppedOutWindowKey, UiKey[] movedTabIds);

        /// <summary>
        /// True while the window carries unsaved or otherwise flagged changes; set through
        /// SetWindowChangedFlag.
        /// </summary>
        bool IsChanged { get; }
        
        /// <summary>
        /// Timestamp recorded by SetOpenedOnTimestamp, kept as a raw long.
        /// </summary>
        long OpenedOn { get; }

        /// <summary>
        /// Null means the window is not pinned; a value gives its place among pinned windows.
        /// </summary>
        int? PinnedOrder { get; }

        /// <summary>
        /// Pushes whether launching the app from this window is currently allowed.
        /// </summary>
        IObservable<bool> IsAppLaunchEnabledSink { get; }

        /// <summary>
        /// The optional description may be left null when only the flag changes.
        /// </summary>
        void SetWindowChangedFlag(bool isChanged, string description = null);

        void SetOpenedOnTimestamp(long openedOn);

        void RefreshTitle();

        /// <summary>
        /// Raised when IsChanged flips, carrying the old and new value.
        /// </summary>
        event EventHandler<PropertyChangedEventArgs<bool>> WindowChangedStateChanged;
        void SetPinnedOrder(int? pinnedOrder);

        /// <summary>
        /// Sets the shown title directly, while RefreshTitle rebuilds it from the component.
        /// </summary>
        void ApplyWindowTitle(string title);

        void OpenWhatsNewWindowAutomation();
    }
}
