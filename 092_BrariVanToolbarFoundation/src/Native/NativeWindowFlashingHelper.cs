using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// Flashes a window's caption and taskbar button through user32's FlashWindowEx. Written from
    /// its callers (095 WindowExtensions).
    /// </summary>
    public static class NativeWindowFlashingHelper
    {
        private const uint FlashAll = 3;
        private const uint FlashUntilForeground = 12;
        private const uint FlashStop = 0;

        /// <summary>
        /// Flashes count times, and stops as soon as the window comes to the foreground.
        /// </summary>
        public static void SetWindowFlashing(IntPtr windowHandle, uint count)
        {
            Flash(windowHandle, FlashAll | FlashUntilForeground, count);
        }

        public static void StopFlashingWindow(IntPtr windowHandle)
        {
            Flash(windowHandle, FlashStop, 0);
        }

        private static void Flash(IntPtr windowHandle, uint flags, uint count)
        {
            var info = new FlashWindowInfo
            {
                Size = (uint)Marshal.SizeOf(typeof(FlashWindowInfo)),
                Hwnd = windowHandle,
                Flags = flags,
                Count = count,
                Timeout = 0
            };
            FlashWindowEx(ref info);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct FlashWindowInfo
        {
            public uint Size;
            public IntPtr Hwnd;
            public uint Flags;
            public uint Count;
            public uint Timeout;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FlashWindowInfo info);
    }
}
