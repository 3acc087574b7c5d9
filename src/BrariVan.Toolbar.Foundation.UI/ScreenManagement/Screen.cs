/*
 * Wraps a Win32 monitor as a screen with pixel bounds, working area, a primary flag and DPI, and
 * converts device pixels to 96-per-inch WPF units. Static factories find the monitor by point, by
 * cursor or by window, or enumerate monitors through a callback that builds one Screen per handle.
 * If only one monitor was reported when the type was initialised, lookups skip Win32 and build a
 * primary screen from WPF system parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UI.Windows;
using Point = System.Drawing.Point;

namespace BrariVan.Toolbar.Foundation.UI.ScreenManagement
{
    /// <summary>
    /// Represents a display device or multiple display devices on a single system.
    /// </summary>
    public class Screen : IScreen
    {
        /// <summary>
        /// WPF units are 1/96 inch, so 96 is the scale at which pixels and units match, and it is
        /// also the fallback DPI.
        /// </summary>
        public const double DefaultDpi = 96d;
        private const int Monitors = 80;
        private const int LogPixelsX = 88;
        private const int LogPixelsY = 90;
        private const uint MonitorInfoPrimary = 1u;
        private static readonly ILog Log = LogManager.GetLogger<Screen>();

        private readonly bool _isPrimary;
        private readonly double _dpiX = DefaultDpi;
        private readonly double _dpiY = DefaultDpi;

        /// <summary>
        /// This is read once at type initialisation, so monitors attached or removed later do not
        /// change which path FromPoint takes.
        /// </summary>
        private static readonly bool HasMultipleMonitors =
            NativeApi.GetSystemMetrics(Monitors) > 1;

        /// <summary>
        /// On the single-monitor path the screen is primary at 96 DPI, its sizes come from WPF
        /// system parameters and its origin is fixed at 0,0.
        /// </summary>
        private Screen()
        {
            _isPrimary = true;
            SetDefaultBounds();
            SetDefaultWorkingArea();
        }

        private Screen(IntPtr monitor)
        {
            var monitorInfo = new NativeApi.MonitorInfo();
            // GetMonitorInfo reads this size field, so it must be set before the call.
            monitorInfo.MarshalSize = (uint)Marshal.SizeOf(monitorInfo);

            if (NativeApi.GetMonitorInfo(monitor, monitorInfo))
            {
                Bounds = Rectangle.FromLTRB(
                    monitorInfo.Bounds.Left,
                    monitorInfo.Bounds.Top,
                    monitorInfo.Bounds.Right,
                    monitorInfo.Bounds.Bottom);

                WorkingArea = Rectangle.FromLTRB(
                    monitorInfo.WorkingArea.Left,
                    monitorInfo.WorkingArea.Top,
                    monitorInfo.WorkingArea.Right,
                    monitorInfo.WorkingArea.Bottom);

                _isPrimary = (monitorInfo.OptionFlags & MonitorInfoPrimary) != 0;

                IntPtr hdc = IntPtr.Zero;
                try
                {
                    // This is a device context for the whole screen, so the DPI read here is the
                    // same for every monitor.
                    hdc = NativeApi.GetDC(IntPtr.Zero);
                    if (hdc != IntPtr.Zero)
                    {
                        var dpiX = NativeApi.GetDeviceCaps(hdc, LogPixelsX);
                        var dpiY = NativeApi.GetDeviceCaps(hdc, LogPixelsY);
                        // A zero or negative reading falls back to 96.
                        _dpiX = dpiX > 0 ? dpiX : DefaultDpi;
                        _dpiY = dpiY > 0 ? dpiY : DefaultDpi;
                    }
                }
                finally
                {
                    // The context is released even if a DPI query throws.
                    if (hdc != IntPtr.Zero)
                    {
                        NativeApi.ReleaseDC(IntPtr.Zero, hdc);
                    }
                }
            }
            else
            {
                // On failure only Bounds falls back, while DPI stays at 96 and IsPrimary stays
                // false.
                Log.WarnFormat("An error occurred calling Win32 GetMonitorInfo: {0}", Marshal.GetLastWin32Error());
                SetDefaultBounds();
            }
        }

        public Rectangle Bounds { get; private set; }
        public Rectangle WorkingArea { get; private set; }
        public double DpiX => _dpiX;
        public double DpiY => _dpiY;

        public bool IsPrimary => _isPrimary;

        public static Screen GetScreenWithCursor()
        {
            return FromPoint(NativeApi.GetCursorPosition());
        }

        public static Screen FromPoint(Point point)
        {
            if (HasMultipleMonitors)
            {
                // Nearest-monitor lookup means a point outside every monitor still resolves to a
                // screen.
                var monitor = NativeApi.MonitorFromPoint(
                    new NativeApi.Point(point.X, point.Y),
                    NativeApi.MonitorOptions.DefaultToNearest);

                return new Screen(monitor);
            }
            else
            {
                return new Screen();
            }
        }

        public static IScreen FromPoint(System.Windows.Point targetLocation)
        {
            // Coordinates are truncated toward zero, so 10.9 becomes 10.
            return FromPoint(new Point((int) targetLocation.X, (int) targetLocation.Y));
        }

        public static IScreen FromWindow(IWindow window)
        {
            // Window coordinates are in 1/96 inch units; the monitor lookup expects device pixels.
            var dpiScreen = FromPoint(new Point(0, 0));
            // DPI comes from the screen at the origin: for example, Left 500 at 144 DPI becomes
            // pixel X 750.
            return FromPoint(new System.Windows.Point(
                window.Left * dpiScreen.DpiX / DefaultDpi,
                window.Top * dpiScreen.DpiY / DefaultDpi));
        }
        public static Screen[] GetScreens()
        {
            var result = new MonitorEnumCallback();
            // The callback adds a Screen for each monitor and returns true so enumeration goes on
            // to the next one.
            var proc = new NativeApi.MonitorEnumProc(result.Callback);

            NativeApi.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, proc, IntPtr.Zero);

            // If no monitors were reported, the array is empty.
            var returnResult = new Screen[result.Screens.Count];
            result.Screens.CopyTo(returnResult, 0);
            return returnResult;
        }

        public Rect ConvertRectWithDpi(Rectangle rectangle)
        {
            // This converts pixels to WPF units, so a 1920-pixel width at 144 DPI becomes 1280.
            return new Rect(
                rectangle.Left * DefaultDpi / DpiX,
                rectangle.Top * DefaultDpi / DpiY,
                rectangle.Width * DefaultDpi / DpiX,
                rectangle.Height * DefaultDpi / DpiY);
        }
        public System.Windows.Point TransformFromDevice(System.Windows.Point source)
        {
            return new System.Windows.Point(source.X * DefaultDpi / DpiX, source.Y * DefaultDpi / DpiY);
        }

        private void SetDefaultBounds()
        {
            Bounds = new Rectangle(0, 0,
                (int)SystemParameters.VirtualScreenWidth, (int)SystemParameters.VirtualScreenHeight);
        }

        private void SetDefaultWorkingArea()
        {
            WorkingArea = new Rectangle(0, 0,
                (int)SystemParameters.WorkArea.Width, (int)SystemParameters.WorkArea.Height);
        }

        private class MonitorEnumCallback
        {
            public MonitorEnumCallback()
            {
                Screens = new List<Screen>();
            }

            public List<Screen> Screens { get; private set; }

            public virtual bool Callback(IntPtr monitor, IntPtr hdc, IntPtr lprcMonitor, IntPtr lparam)
            {
                Screens.Add(new Screen(monitor));
                return true;
            }
        }

    }
}
