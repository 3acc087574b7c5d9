using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;


namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    /// <summary>
    /// Abstraction for System.Windows.Window implementations.
    /// </summary>
    public interface IWindow
    {
        /// <summary>
        /// Opens a window and returns without waiting for the newly opened window to close.
        /// </summary>
        void Show();

        /// <summary>
        /// Opens a window and returns only when the newly opened window is closed.
        /// </summary>
        /// <returns>A value that specifies whether the activity was accepted (true) or canceled (false). The return value is the value of the DialogResult property before a window closes.</returns>
        bool? ShowDialog();

        /// <summary>
        /// Manually closes a window.
        /// </summary>
        void Close();

        /// <summary>
        /// Conceals the window from the user.
        /// </summary>
        void Hide();

        /// <summary>
        /// Activates the window and gives it focus.
        /// </summary>
        /// <returns>true if the call to Activate succeeded and the window is activated; otherwise, false.</returns>
        bool Activate();

        /// <summary>
        /// Verifies that the calling thread has access to this Dispatcher.
        /// </summary>
        void VerifyAccess();

        /// <summary>
        /// Occurs when the window has closed.
        /// </summary>
        event EventHandler Closed;

        /// <summary>
        /// Occurs when the window is about to close.
        /// </summary>
        event System.ComponentModel.CancelEventHandler Closing;

        /// <summary>
        /// Occurs when this window becomes the foreground window.
        /// </summary>
        event EventHandler Activated;

        /// <summary>
        /// Occurs when the window is laid out, rendered, and ready for interaction.
        /// </summary>
        event System.Windows.RoutedEventHandler Loaded;

        /// <summary>
        /// Occurs when the window content has been rendered at least once.
        /// </summary>
        event EventHandler ContentRendered;
        /// <summary>
        /// Gets or sets a value that indicates whether a window is restored, minimized, or maximized.
        /// </summary>
        /// <returns>
        /// A Normal, Maximized, or Minimized value, as defined in the WindowState enumeration. By default, a window appears in its normal state.
        /// </returns>
        System.Windows.WindowState WindowState { get; set; }

        /// <summary>
        /// Gets or sets the x-coordinate of a window's position.
        /// </summary>
        /// <returns>
        /// The distance in pixels from the window's left edge to its container's left edge. By default, a window appears in the upper-left corner of the desktop.
        /// </returns>
        double Left { get; set; }

        /// <summary>
        /// Gets or sets the y-coordinate of a window's position.
        /// </summary>
        /// <returns>
        /// The distance in pixels from the window's top edge to the desktop's top edge. By default, a window appears in the upper-left corner of the desktop.
        /// </returns>
        double Top { get; set; }

        /// <summary>
        /// Gets or sets the height of the window.
        /// </summary>
        /// <returns>
        /// The height of the window in pixels, measured in device-independent units (1/96th inch). The default height of a window is calculated from its appearance. If the height of a window is Double.NaN, its height is calculated. If the height has been specified, it must be a value greater than or equal to 0.0 or it must be Double.NaN.
        /// </returns>
        double Height { get; set; }

        /// <summary>
        /// Gets or sets the width of the window.
        /// </summary>
        /// <returns>
        /// The width of the window in pixels, measured in device-independent units (1/96th inch). The default width of a window is calculated from its appearance. If the width of a window is Double.NaN, its width is calculated. If the width has been specified, it must be a value greater than or equal to 0.0 or it must be Double.NaN.
        /// </returns>
        double Width { get; set; }

        /// <summary>
        /// Invalidates the rendering of the UI element.
        /// </summary>
        void InvalidateVisual();

        /// <summary>
        /// Gets or sets the start location of the window when it first appears.
        /// </summary>
        /// <returns>
        /// A WindowStartupLocation value. The default value is Manual.
        /// </returns>
        System.Windows.WindowStartupLocation WindowStartupLocation { get; set; }


        /// <summary>
        /// Gets or sets a window's border style.
        /// </summary>
        /// <returns>
        /// A WindowStyle value. The default value is SingleBorderWindow.
        /// </returns>
        System.Windows.WindowStyle WindowStyle { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether a window appears in the taskbar.
        /// </summary>
        /// <returns>
        /// true to display the window in the taskbar; otherwise, false. The default value is true.
        /// </returns>
        bool ShowInTaskbar { get; set; }


        /// <summary>
        /// Gets or sets a value that indicates whether a window will be activated when first shown.
        /// </summary>
        /// <returns>
        /// true if the window should be activated when shown; otherwise false. The default value is true.
        /// </returns>
        bool ShowActivated { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether a window has a fixed size or whether the size can be determined by the operating system.
        /// </summary>
        /// <returns>
        /// A ResizeMode value. The default value is CanResize.
        /// </returns>
        System.Windows.ResizeMode ResizeMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a window will size to its content or manually set height and width.
        /// </summary>
        /// <returns>
        /// Returns a SizeToContent enumeration value, which specifies whether a Window is sized as specified by its Height and Width properties (Manual), expands its width to accommodate its content (Width), expands its height to accommodate its content (Height), or expands its width and height to accommodate its content (WidthAndHeight).
        /// </returns>
        System.Windows.SizeToContent SizeToContent { get; set; }

        /// <summary>
        /// Gets or sets the handle of the window that owns this window.
        /// </summary>
        /// <returns>
        /// The handle of the window that owns this window.
        /// </returns>
        IntPtr Owner { get; set; }

        /// <summary>
        /// Gets or sets the data context for a window when it is participating in data binding.
        /// </summary>
        /// <returns>
        /// An object that is the data context for a window when it is participating in data binding.
        /// </returns>
        object DataContext { get; set; }

        /// <summary>
        /// Gets or sets the dialog result value, which is the value that is returned from the ShowDialog method.
        /// </summary>
        /// <returns>
        /// A Boolean? value that specifies whether the activity was accepted (true) or canceled (false). The default is null.
        /// </returns>
        bool? DialogResult { get; set; }

        /// <summary>
        /// Gets all windows owned by this window instance.
        /// </summary>
        /// <returns>
        /// An enumeration of all owned windows.
        /// </returns>
        IEnumerable<IWindow> OwnedWindows { get; }

        /// <summary>
        /// Gets or sets the title of a window.
        /// </summary>
        /// <returns>
        /// The window's title, which appears in the title bar of the window.
        /// </returns>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the minimum height constraint of a window.
        /// </summary>
        /// <returns>
        /// The minimum height of the window, measured in pixels.
        /// </returns>
        double MinHeight { get; set; }

        /// <summary>
        /// Gets or sets the minimum width constraint of a window.
        /// </summary>
        /// <returns>
        /// The minimum width of the Window, measured in pixels.
        /// </returns>
        double MinWidth { get; set; }

        /// <summary>
        /// Gets a value indicating if the window is in the process of closing.
        /// </summary>
        bool IsClosing { get; }

        /// <summary>
        /// Gets or sets a value that indicates whether the window appears in the topmost z-order.
        /// </summary>
        bool Topmost { get; set; }

        /// <summary>
        /// Occurs when the System.Windows.Window.WindowState property value changes.
        /// </summary>
        event EventHandler StateChanged;

        /// <summary>
        /// Executes the specified delegate asynchronously with the specified dispatcher priority.
        /// </summary>
        /// <param name="action">A delegate to a method that takes no arguments and returns a task.</param>
        /// <param name="dispatcherPriority">
        /// The <see cref="DispatcherPriority"/>, which is the priority at which to invoke <paramref name="action" />.
        /// </param>
        /// <returns>A task scheduled to complete at <paramref name="action" /> processing completion.</returns>
        Task InvokeInDispatcherAsync(Func<Task> action, DispatcherPriority dispatcherPriority = DispatcherPriority.Normal);

        /// <summary>
        /// Executes the specified delegate asynchronously with the specified dispatcher priority.
        /// </summary>
        /// <param name="action">A delegate to a method that takes no arguments and does not return a value.</param>
        /// <param name="dispatcherPriority"> 
        /// The <see cref="DispatcherPriority"/>, which is the priority at which to invoke <paramref name="action" />.  
        /// </param> 
        /// <returns>A task scheduled to complete at <paramref name="action" /> processing completion.</returns> 
        Task InvokeInDispatcherAsync(Action action, DispatcherPriority dispatcherPriority = DispatcherPriority.Normal);

        /// <summary> 
        /// Executes the specified delegate asynchronously with the specified dispatcher priority.
        /// </summary> 
        /// <typeparam name="T">
        /// The return type of the method that will process the supplied <paramref name="action" />.
        /// </typeparam> 
        /// <param name="action">A delegate to a method that takes no arguments and returns a value.</param> 
        /// <param name="dispatcherPriority">The <see cref="DispatcherPriority" />,
        /// which is the priority at which to invoke <paramref name="action"/>.</param> 
        /// <returns>A task scheduled to complete at <paramref name="action" /> evaluation completion.</returns> 
        Task<T> InvokeInDispatcherAsync<T>(Func<T> action, DispatcherPriority dispatcherPriority = DispatcherPriority.Normal);

        /// <summary>
        /// Flashes the window to invoke the eye's attention.  Visually inverts the title bar of this window.
        /// </summary>
        /// <param name="count">The number of times to flash the window where 0 &lt; count &lt;= UInt32.MaxValue.</param>
        void FlashWindow(uint count = uint.MaxValue);

        /// <summary>
        /// Stops flashing this window.
        /// </summary>
        void StopFlashingWindow();

        /// <summary>
        /// Return the window handle for this window instance.
        /// </summary>
        /// <returns>The handle as an IntPtr instance.</returns>
        IntPtr GetHandle();

        /// <summary>
        /// Attempts to place the window above other windows in the hierarchy.
        /// </summary>
        void BringToFront();
    }
}
