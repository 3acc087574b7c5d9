/*
 * Centers a window over its owner and, when the centered rectangle would leave the visible
 * screens, pulls it back inside the working area of the owner's screen. Without an owner the
 * window is left where it is. A minimized owner is restored first, and a maximized owner is
 * replaced by its screen working area.
 */
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    /// <summary>
    /// Centers the window relative to its owner window
    /// </summary>
    internal sealed class CenterOwnerWindowPositionStrategy : IWindowStrategy
    {
        private readonly IScreenService _screenService;

        /// <summary>
        /// Creates instance of the type
        /// </summary>
        /// <param name="screenService"><see cref="IScreenService"/></param>
        public CenterOwnerWindowPositionStrategy(IScreenService screenService)
        {
            Guard.ArgumentIsNotNull(screenService, "screenService");
            _screenService = screenService;
        }

        /// <summary>
        /// Performs window positioning
        /// </summary>
        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
            if (context.OwnerWindow == null) return;

            IWindow window = context.ComponentWindow;
            IWindow ownerWindow = context.OwnerWindow;
            RestoreMinimizedWindow(ownerWindow);
            Rect windowBounds = _screenService.GetScreenWorkingAreaFromWindow(ownerWindow.Handle);

            Rect ownerBounds = ownerWindow.WindowState == WindowState.Maximized ? windowBounds : new Rect(ownerWindow.Left, ownerWindow.Top, ownerWindow.Width, ownerWindow.Height);
            // Example: an owner at (100,100) sized 800x600 and a window of 400x300 give the
            // top-left (100+200, 100+150) = (300,250).
            Point pt = new Point(ownerBounds.Left + (ownerBounds.Width - window.Width) / 2, ownerBounds.Top + (ownerBounds.Height - window.Height) / 2);
            Rect bounds = new Rect(pt, new Size(window.Width, window.Height));
            // Only the top-left and bottom-right corners are tested; if either lies off every
            // screen, the position is corrected against the owner screen's working area.
            if (!_screenService.IsPointVisibleOnAnyScreen(bounds.TopLeft) || !_screenService.IsPointVisibleOnAnyScreen(bounds.BottomRight))
            {
                pt = CorrectTopLeftPosition(windowBounds, bounds);
            }

            window.Location = pt;
        }

        private static void RestoreMinimizedWindow(IWindow window)
        {
            if (window.WindowState == WindowState.Minimized)
            {
                window.Restore();
            }
        }
        
        /// <summary>
        /// Shifts the rectangle left and up when it overflows the right or bottom edge, then right
        /// and down for the top and left edges. Because top and left are checked last, a window
        /// larger than the area ends up aligned to the area's top-left. Example: an area spanning 0
        /// to 1920 and a 400-wide window at 1800 give a Right of 2200, so it is offset by -280 to
        /// start at 1520.
        /// </summary>
        private static Point CorrectTopLeftPosition(Rect workingArea, Rect windowRect)
        {
            if (windowRect.Right > workingArea.Right)
            {
                windowRect.Offset(workingArea.Right - windowRect.Right, 0);
            }

            if (windowRect.Bottom > workingArea.Bottom)
            {
                windowRect.Offset(0, workingArea.Bottom - windowRect.Bottom);
            }

            if (windowRect.Top < workingArea.Top)
            {
                windowRect.Offset(0, workingArea.Top - windowRect.Top);
            }

            if (windowRect.Left < workingArea.Left)
            {
                windowRect.Offset(workingArea.Left - windowRect.Left, 0);
            }

            return windowRect.TopLeft;
        }
    }
}
