/*
 * A thin service over Screen that returns screen sizes and lists, and centres a WPF window inside
 * a screen's working area in WPF units.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrariVan.Toolbar.Foundation.UI.Windows;

namespace BrariVan.Toolbar.Foundation.UI.ScreenManagement
{
    public class ScreenService: IScreenService
    {
        public Size GetVirtualScreenSize()
        {
            return new Size(SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
        }

        public Rect GetPrimaryScreenWorkingArea()
        {
            // Single throws unless exactly one enumerated screen reports itself as primary.
            var primaryScreen = Screen.GetScreens().Single(s => s.IsPrimary);
            return primaryScreen.ConvertRectWithDpi(primaryScreen.WorkingArea);
        }

        public IScreen GetScreenWithMouseCursor()
        {

            return Screen.GetScreenWithCursor();

        }

        public IEnumerable<IScreen> GetScreens()
        {
            return Screen.GetScreens();
        }

        public void CentreWpfWindowOnScreen(IWindow window, IScreen screen)
        {
            var workingArea = screen.ConvertRectWithDpi(screen.WorkingArea);

            window.WindowStartupLocation = WindowStartupLocation.Manual;

            // For example, a working width of 1280 and a window of 800 give a Left 240 past the
            // area's left edge, while a wider window starts at the edge.
            window.Left = System.Math.Max(workingArea.Width - window.Width, 0) / 2 + workingArea.Left;
            window.Top = System.Math.Max(workingArea.Height - window.Height, 0) / 2 + workingArea.Top;
            // Size is clamped after positioning, so an oversized window fills the area exactly.
            window.Width = System.Math.Min(window.Width, workingArea.Width);
            window.Height = System.Math.Min(window.Height, workingArea.Height);
        }
    }
}
