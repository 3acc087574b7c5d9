/*
 * Extension helpers for IWindow. Two of them run an action once a window has loaded or rendered
 * its content, passing EventExtensions a state check plus add and remove handlers for the event.
 * The third returns the window's bounds in whole pixels.
 */
namespace GarlaTro.UI.Contracts.Windows
{
    using System;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Forms;

    using BrariVan;

    using GarlaTro.UI.WinAPI;
    using GarlaTro.UI.Windows;

    public static class WindowExtensions
    {
        #region Methods

        /// <summary>
        /// Returns subscription which will be executed on window loading or if the window is laoded already.
        /// </summary>
        /// <param name="window">Window reference.</param>
        /// <param name="action">Loaded notification handler.</param>
        /// <returns>Disposable object which might be used for subscription cancelation.</returns>
        public static IDisposable WhenLoaded(this IWindow window, Action<IWindow> action)
        {
            // Passes IsLoaded so an already loaded window is handled without waiting, and both add
            // and remove lambdas so the handler can be detached through the returned disposable.
            return EventExtensions.OnFirstEvent(
                window,
                w => w.IsLoaded,
                (w, h) => w.Loaded += h,
                (w, h) => w.Loaded -= h,
                action);
        }

        /// <summary>
        /// Same pattern as WhenLoaded, keyed on IsContentRendered and the ContentRendered event.
        /// </summary>
        public static IDisposable WhenContentRendered(this IWindow window, Action<IWindow> action)
        {
            return EventExtensions.OnFirstEvent(
                window,
                w => w.IsContentRendered,
                (w, h) => w.ContentRendered += h,
                (w, h) => w.ContentRendered -= h,
                action);
        }

        public static Rectangle GetRectangle(this IWindow window)
        {
            // A maximized window reports the working area of the monitor that holds its handle,
            // which leaves out taskbars. That area is converted through the DPI helper before use.
            if (window.WindowState == WindowState.Maximized)
            {
                var screen = Screen.FromHandle(window.Handle);
                var rect = WinApi.DpiDepend.ConvertToDpi(new RECT(
                        screen.WorkingArea.Left,
                        screen.WorkingArea.Top,
                        screen.WorkingArea.Right,
                        screen.WorkingArea.Bottom));
                return new Rectangle(rect.Left, rect.Top, rect.Width, rect.Height);
            }

            // Other states, minimized included, use the window's own position and size, with each
            // double cut toward zero: a Left of 10.7 and a Width of 800.9 give 10 and 800.
            return new Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);
        }

        #endregion
    }
}
