/*
 * Brings a WPF window to the foreground. A minimized window is restored first, then its native
 * handle is passed to the Win32 activation helper; if any step throws, the exception is logged and
 * WPF's own Activate is used instead. The handle lookup yields a zero handle when the window is
 * hidden or has no HwndSource.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using BrariVan.Toolbar.Foundation.Native;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.UI.Framework
{
    public static class BringToFrontUtil
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(BringToFrontUtil));

        public static void ActivateWindow(Window window)
        {
            Argument.RequireNotNull(window, nameof(window));

            try
            {
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                NativeWindowUtil.ActivateWindow(GetWindowHandle(window));
            }
            catch (Exception any)
            {
                Log.WarnFormat("Exception while activating window using winapi.", any);
                window.Activate();
            }
        }

        /// <summary>
        /// Gets the window handle of the window that contains the element.
        /// </summary>
        private static nint GetWindowHandle(Window window)
        {
            if (window == null)
            {
                throw new InvalidOperationException("element does is not in any window");
            }
            if (!window.IsVisible)
            {
                return IntPtr.Zero;
            }
            // The presentation source is an HwndSource only once the window is backed by a Win32
            // window; otherwise the as-cast gives null.
            var hwndSource = PresentationSource.FromDependencyObject(window) as HwndSource;
            if (hwndSource == null)
            {
                return IntPtr.Zero;
            }
            return hwndSource.Handle;
        }
    }
}
