// GarlaTro.UI.Utility.Screen: one display as the GarlaTro UI code reads it (the splash controller
// states, 056's ScreenSettings). The monitor comes from System.Windows.Forms.Screen, the DPI from
// the desktop device context.
using System;
using System.Drawing;
using System.Windows;
using GarlaTro.UI.Internal;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.UI.Utility
{
    public sealed class Screen
    {
        private const double DefaultDpi = 96d;
        private readonly double _dpiX = DefaultDpi;
        private readonly double _dpiY = DefaultDpi;

        private Screen(System.Windows.Forms.Screen screen)
        {
            Bounds = screen.Bounds;
            WorkingArea = screen.WorkingArea;
            IsPrimary = screen.Primary;
            IntPtr dc = NativeMethods.GetDC(IntPtr.Zero);
            if (dc != IntPtr.Zero)
            {
                try
                {
                    int dpiX = NativeMethods.GetDeviceCaps(dc, DeviceProperty.LogPixelsX);
                    int dpiY = NativeMethods.GetDeviceCaps(dc, DeviceProperty.LogPixelsY);
                    _dpiX = dpiX > 0 ? dpiX : DefaultDpi;
                    _dpiY = dpiY > 0 ? dpiY : DefaultDpi;
                }
                finally
                {
                    NativeMethods.ReleaseDC(IntPtr.Zero, dc);
                }
            }
        }

        public Rectangle Bounds { get; }

        public Rectangle WorkingArea { get; }

        public bool IsPrimary { get; }

        /// <summary>
        /// Every display of the system.
        /// </summary>
        public static Screen[] GetScreens()
        {
            return Array.ConvertAll(System.Windows.Forms.Screen.AllScreens, screen => new Screen(screen));
        }

        /// <summary>
        /// The display that holds the largest part of the window, or the nearest one.
        /// </summary>
        public static Screen FromWindow(IntPtr windowHandle)
        {
            return new Screen(System.Windows.Forms.Screen.FromHandle(windowHandle));
        }

        /// <summary>
        /// The display that holds the point (device pixels), or the nearest one.
        /// </summary>
        public static Screen FromPoint(System.Windows.Point point)
        {
            return new Screen(System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)point.X, (int)point.Y)));
        }

        /// <summary>
        /// Device pixels to units of 1/96 inch.
        /// </summary>
        public Rect ConvertRectWithDpi(Rectangle rectangle)
        {
            return new Rect(
                rectangle.Left * DefaultDpi / _dpiX,
                rectangle.Top * DefaultDpi / _dpiY,
                rectangle.Width * DefaultDpi / _dpiX,
                rectangle.Height * DefaultDpi / _dpiY);
        }
    }
}
