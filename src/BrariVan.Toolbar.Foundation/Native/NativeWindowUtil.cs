using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// Acts on a top-level window through user32: brings it to the foreground, minimizes,
    /// maximizes or closes it.
    /// </summary>
    public static class NativeWindowUtil
    {
        private const int SwRestore = 9;
        private const int SwMaximize = 3;
        private const int SwMinimize = 6;
        private const int WmClose = 0x0010;

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Restores an iconic window and makes it the foreground window; throws when Windows refuses.
        /// </summary>
        public static void ActivateWindow(IntPtr handle)
        {
            if (IsIconic(handle))
            {
                ShowWindow(handle, SwRestore);
            }

            if (!SetForegroundWindow(handle))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        public static void Minimize(IntPtr handle)
        {
            ShowWindow(handle, SwMinimize);
        }

        public static void Maximize(IntPtr handle)
        {
            ShowWindow(handle, SwMaximize);
        }

        /// <summary>
        /// Asks the window to close, as its close button does.
        /// </summary>
        public static void CloseApp(IntPtr handle)
        {
            PostMessage(handle, WmClose, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
