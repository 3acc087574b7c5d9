using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// Brings a top-level window to the foreground through user32.
    /// </summary>
    public static class NativeWindowUtil
    {
        private const int SwRestore = 9;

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
    }
}
