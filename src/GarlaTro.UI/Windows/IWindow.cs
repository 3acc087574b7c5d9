using BrariVan.Common;
using System;
using System.Windows;
using System.Windows.Media;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.UI.Windows
{
    /// <summary>
    /// A top-level window assembled from component parts plus placement, state and native handle
    /// access.
    /// </summary>
    public interface IWindow :
        ITitleComponentPart,
        ICloseComponentPart,
        IActivationComponentPart,
        IVisibilityComponentPart,
        ISizeComponentController,
        ILocationComponentPart,
        ILoadComponentPart,
        IWindowInteropPart
    {
        /// <summary>
        /// Raised when WindowState changes.
        /// </summary>
        event EventHandler WindowStateChanged;

        /// <summary>
        /// This event is fired when <see cref="Window.ContentRendered"/> is fired. 
        /// </summary>
        event EventHandler ContentRendered;

        /// <summary>
        /// Gets the size and location of the window when it is in the Restored state.
        /// </summary>
        Rect RestoreBounds { get; }

        /// <summary>
        /// Gets the root visual.
        /// </summary>
        Visual RootVisual { get; }

        /// <summary>
        /// Gets or sets the visual state of the window.
        /// </summary>
        WindowState WindowState { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether the window is displayed above all other non-topmost windows.
        /// </summary>
        bool IsTopmost { get; set; }

        /// <summary>
        /// Placement kept in logical units so it can be saved and reapplied.
        /// </summary>
        LogicalWindowPlacement WindowPlacement { get; set; }

        /// <summary>
        /// When false, showing the window does not take focus.
        /// </summary>
        bool ShowActivated { get; set; }
        /// <summary>
        /// Restore variants return whether the window was restored.
        /// </summary>
        bool Restore();
        bool RestoreMinimized();
        /// <summary>
        /// Brings back a minimized window without activating it.
        /// </summary>
        bool RestoreMinimizedInactive();
        /// <summary>
        /// True once ContentRendered has fired.
        /// </summary>
        bool IsContentRendered { get; }
    }
}
