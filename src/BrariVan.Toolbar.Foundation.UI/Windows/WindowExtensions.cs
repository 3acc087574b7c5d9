/*
 * Flashes a window's taskbar entry, or stops the flashing, by passing its native handle to the
 * native flashing helper.
 */
using System.Windows;
using System.Windows.Interop;
using BrariVan.Toolbar.Foundation.Native;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    public static class WindowExtensions
    {
        public static void FlashWindow(this Window win, uint count = uint.MaxValue)
        {
            // The handle is zero if the window has not yet created its native window.
            NativeWindowFlashingHelper.SetWindowFlashing(new WindowInteropHelper(win).Handle, count);
        }

        public static void StopFlashingWindow(this Window win)
        {
            NativeWindowFlashingHelper.StopFlashingWindow(new WindowInteropHelper(win).Handle);
        }
    }
}
