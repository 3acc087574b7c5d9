namespace GarlaTro.UI.WinAPI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Interop;
    using GarlaTro.UI.Internal;

    /// <summary>
    /// Static entry to the window functions: the shared <see cref="IWindowsApi"/> instances in
    /// physical (<see cref="Default"/>) and logical (<see cref="DpiDepend"/>) units, and the
    /// helpers that work on WPF windows and native handles directly.
    /// </summary>
    public static class WinApi
    {
        public static IWindowsApi Default => WindowsApi.Default;

        public static IWindowsApi DpiDepend => DpiDependWindowsApi.Default;

        /// <summary>
        /// The WPF window of this application whose handle is given, or null for a window that is
        /// not one of them.
        /// </summary>
        public static Window GetWindow(IntPtr handle)
        {
            return HwndSource.FromHwnd(handle)?.RootVisual as Window;
        }

        public static bool Restore(IntPtr handle)
        {
            return NativeMethods.ShowWindow(handle, WindowShowOption.Restore);
        }

        /// <summary>
        /// Restores the window only when it is minimized; returns false otherwise.
        /// </summary>
        public static bool RestoreMinimizedWindow(IntPtr handle)
        {
            return NativeMethods.IsIconic(handle) && Restore(handle);
        }

        /// <summary>
        /// Restores a minimized window without activating it; returns false when it is not minimized.
        /// </summary>
        public static bool RestoreMinimizedWindowInactive(IntPtr handle)
        {
            return NativeMethods.IsIconic(handle) && NativeMethods.ShowWindow(handle, WindowShowOption.ShowNoActivate);
        }

        public static bool BringToFront(IntPtr handle)
        {
            return WindowsApi.Default.BringToFront(handle);
        }

        public static bool ShowInactive(IntPtr handle)
        {
            return WindowsApi.Default.ShowInactive(handle);
        }

        /// <summary>
        /// Places the window directly below <paramref name="insertAfter"/> in Z-order, without
        /// moving, sizing or activating it.
        /// </summary>
        public static bool InsertWindowAfter(IntPtr handle, IntPtr insertAfter)
        {
            return NativeMethods.SetWindowPos(handle, insertAfter, 0, 0, 0, 0,
                SizingPositioningFlags.NoMove | SizingPositioningFlags.NoSize | SizingPositioningFlags.NoActivate);
        }

        public static bool SetWindowPos(IntPtr handle, IntPtr insertAfter, int x, int y, int cx, int cy, SizingPositioningFlags flags)
        {
            return NativeMethods.SetWindowPos(handle, insertAfter, x, y, cx, cy, flags);
        }

        public static IntPtr MonitorFromWindow(IntPtr handle, MonitorOptions options)
        {
            return NativeMethods.MonitorFromWindow(handle, options);
        }

        public static bool GetMonitorInfo(IntPtr monitor, ref MonitorInfo info)
        {
            return NativeMethods.GetMonitorInfo(monitor, ref info);
        }

        public static IntPtr SetWinEventHook(WinEvents eventMin, WinEvents eventMax, IntPtr module, WinEventDelegate callback, uint processId, uint threadId, SetWinEventHookFlags flags)
        {
            return NativeMethods.SetWinEventHook(eventMin, eventMax, module, callback, processId, threadId, flags);
        }

        public static bool UnhookWinEvent(IntPtr hookHandle)
        {
            return NativeMethods.UnhookWinEvent(hookHandle);
        }

        public static bool ImmDisableIME(int threadId)
        {
            return NativeMethods.ImmDisableIME(threadId);
        }

        /// <summary>
        /// Orders the windows by their current Z-order, topmost first.
        /// </summary>
        public static IEnumerable<TWindow> SortWindowsTopToBottom<TWindow>(IEnumerable<TWindow> unsortedWindows)
            where TWindow : Window
        {
            var windows = unsortedWindows.ToArray();
            var zOrder = WindowsApi.Default.GetZOrder(windows.Select(window => new WindowInteropHelper(window).Handle).ToArray());
            return windows.Select((window, index) => new { window, z = zOrder[index] })
                          .OrderBy(entry => entry.z)
                          .Select(entry => entry.window)
                          .ToArray();
        }
    }
}
