using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.Win32
{
    /// <summary>
    /// The user32 window calls used to bring an app's window to the front.
    /// </summary>
    public static class WinApi
    {
        public enum ShowWindowCommands
        {
            Show = 5,
            Restore = 9
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);
    }
}
