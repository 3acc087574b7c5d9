using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.Foundation.Native
{
    /// <summary>
    /// The screens' DPI, handed to the browser host launch; whether it differs from the default 96.
    /// </summary>
    public interface IDpiService
    {
        bool IsMachineWithNonDefaultDpi();
    }

    internal class DpiService : IDpiService
    {
        private const int LOGPIXELSX = 88;
        private const int DefaultDpi = 96;

        public bool IsMachineWithNonDefaultDpi()
        {
            IntPtr screen = GetDC(IntPtr.Zero);
            try
            {
                return GetDeviceCaps(screen, LOGPIXELSX) != DefaultDpi;
            }
            finally
            {
                ReleaseDC(IntPtr.Zero, screen);
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);
    }
}
