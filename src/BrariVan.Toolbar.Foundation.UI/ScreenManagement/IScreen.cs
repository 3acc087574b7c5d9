/*
 * Describes one monitor with integer pixel bounds, working area, horizontal and vertical DPI and a
 * primary flag. It also offers conversions between device pixels and WPF coordinates.
 */
using System.Drawing;
using System.Windows;
using Point = System.Windows.Point;

namespace BrariVan.Toolbar.Foundation.UI.ScreenManagement
{
    /// <summary>
    /// Wraps the WinForms Screen class
    /// </summary>
    public interface IScreen
    {
        Rectangle Bounds { get; }
        Rectangle WorkingArea { get; }
        double DpiX { get; }
        double DpiY { get; }
        bool IsPrimary { get; }

        /// <summary>
        /// Turns a System.Drawing rectangle into a WPF Rect, using this screen's DPI values.
        /// </summary>
        Rect ConvertRectWithDpi(Rectangle rectangle);
        Point TransformFromDevice(Point source);
    }
}
