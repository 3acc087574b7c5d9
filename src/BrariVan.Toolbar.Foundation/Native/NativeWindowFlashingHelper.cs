using System;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.WinAPI;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// Flashes a window's caption and taskbar button through GarlaTro's WindowsApi (user32's
    /// FlashWindowEx), for 095's WindowExtensions.
    /// </summary>
    public static class NativeWindowFlashingHelper
    {
        /// <summary>
        /// Flashes count times, and stops as soon as the window comes to the foreground.
        /// </summary>
        public static void SetWindowFlashing(IntPtr windowHandle, uint count)
        {
            WindowsApi.Default.FlashWindow(windowHandle, count, FlashWindowOptions.FlashAll | FlashWindowOptions.FlashTimerOrNoForefground);
        }

        /// <summary>
        /// Flashes as a web page asks: its options carry the same bits as FlashWindowEx's flags,
        /// and the period is the flash rate in milliseconds (0 for the cursor blink rate).
        /// </summary>
        public static void SetWindowFlashing(IntPtr windowHandle, WebBrowserWindowFlashingOptions options, int count, int periodMs)
        {
            WindowsApi.Default.FlashWindow(windowHandle, (uint)count, (FlashWindowOptions)(uint)options, (uint)periodMs);
        }

        public static void StopFlashingWindow(IntPtr windowHandle)
        {
            WindowsApi.Default.FlashWindow(windowHandle, 0, FlashWindowOptions.FlashStop);
        }
    }
}
