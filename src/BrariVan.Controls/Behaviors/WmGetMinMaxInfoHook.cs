/*
 * Hooks a WPF window's message procedure through HwndSource so that a maximized window fills its
 * monitor's work area instead of the whole monitor. On WM_GETMINMAXINFO it rewrites the maximized
 * position and size. On a maximize size message it moves and resizes the window to the work area.
 * Messages are never marked handled, so default processing continues. Dispose removes the hook
 * once, and the finalizer path only sets the disposed flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using BrariVan.Common;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Controls.Behaviors
{
    internal sealed class WmGetMinMaxInfoHook : IDisposable
    {
        /// <summary>
        /// The wparam value of the size message that reports a maximized window.
        /// </summary>
        private const int SizeMaximized = 2;

        private readonly HwndSource _hwndSource;
        private readonly Window _window;
        /// <summary>
        /// A 0/1 flag swapped atomically, so the dispose work runs at most once across Dispose and
        /// the finalizer.
        /// </summary>
        private int _disposed;

        public WmGetMinMaxInfoHook(Window window)
        {
            window.ArgumentIsNotNull(nameof(window));

            _window = window;

            // EnsureHandle creates the HWND if the window has not been shown, so the hook can be
            // attached right away.
            IntPtr windowHandle = new WindowInteropHelper(window).EnsureHandle();

            _hwndSource = HwndSource.FromHwnd(windowHandle);
            _hwndSource?.AddHook(WindowProc);
        }

        ~WmGetMinMaxInfoHook()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (Interlocked.Exchange(ref _disposed, 1) == 1)
            {
                return;
            }

            // RemoveHook touches another managed object, so it runs only on an explicit Dispose
            // and not from the finalizer.
            if (disposing)
            {
                _hwndSource?.RemoveHook(WindowProc);
                GC.SuppressFinalize(this);
            }
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (msg == (int)WindowsMessage.Size)
            {
                if (wparam.ToInt32() == SizeMaximized)
                {
                    AdjustMaximizedWindowSize(hwnd);
                }
            }
            else if (msg == (int)WindowsMessage.GetMinMaxInfo)
            {
                WmGetMinMaxInfo(hwnd, lparam);
            }

            handled = false;
            return IntPtr.Zero;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lparam)
        {
            // MaxPosition is the work area's offset from the monitor origin. For a 1920x1080
            // monitor with a 40-pixel taskbar on the left, the work area is 40,0 to 1920,1080,
            // which gives MaxPosition (40,0) and MaxSize (1880,1080).
            NativeApi.MinMaxInfo minMaxInfo = (NativeApi.MinMaxInfo)Marshal.PtrToStructure(lparam, typeof(NativeApi.MinMaxInfo));

            IntPtr monitor = WinApi.MonitorFromWindow(hwnd, MonitorOptions.DefaultToNearest);

            if (monitor != IntPtr.Zero)
            {
                MonitorInfo monitorInfo = MonitorInfo.Create();
                WinApi.GetMonitorInfo(monitor, ref monitorInfo);

                RECT rcWorkArea = monitorInfo.WorkRect;
                RECT rcMonitorArea = monitorInfo.MonitorRect;

                minMaxInfo._MaxPosition.X = Math.Abs(rcWorkArea.Left - rcMonitorArea.Left);
                minMaxInfo._MaxPosition.Y = Math.Abs(rcWorkArea.Top - rcMonitorArea.Top);
                minMaxInfo._MaxSize.X = Math.Abs(rcWorkArea.Right - rcWorkArea.Left);
                minMaxInfo._MaxSize.Y = Math.Abs(rcWorkArea.Bottom - rcWorkArea.Top);

                // A different maximum tracking height is forced to match the maximized height, and
                // a measure pass is queued.
                if (minMaxInfo._MaxTrackSize.Y != minMaxInfo._MaxSize.Y)
                {
                    _window.Dispatcher.BeginInvoke((Action)_window.InvalidateMeasure);
                    minMaxInfo._MaxTrackSize.Y = minMaxInfo._MaxSize.Y;
                }

                // Writes the modified structure back so the system uses these values.
                Marshal.StructureToPtr(minMaxInfo, lparam, true);
            }
        }

        private void AdjustMaximizedWindowSize(IntPtr hwnd)
        {
            IntPtr monitor = WinApi.MonitorFromWindow(hwnd, MonitorOptions.DefaultToNearest);

            if (monitor != IntPtr.Zero)
            {
                MonitorInfo monitorInfo = MonitorInfo.Create();
                WinApi.GetMonitorInfo(monitor, ref monitorInfo);

                int cx = Math.Abs(monitorInfo.WorkRect.Right - monitorInfo.WorkRect.Left);
                int cy = Math.Abs(monitorInfo.WorkRect.Bottom - monitorInfo.WorkRect.Top);

                SizingPositioningFlags flags = SizingPositioningFlags.NoChangeZOrder | SizingPositioningFlags.NoCopyBits | SizingPositioningFlags.NoSendChanging | SizingPositioningFlags.NoActivate;

                // Sets size and position to the work area. NoSendChanging suppresses
                // WM_WINDOWPOSCHANGING, and NoActivate leaves activation as it is.
                WinApi.SetWindowPos(hwnd, IntPtr.Zero, monitorInfo.WorkRect.Left, monitorInfo.WorkRect.Top, cx, cy, flags);
            }
        }
    }
}
