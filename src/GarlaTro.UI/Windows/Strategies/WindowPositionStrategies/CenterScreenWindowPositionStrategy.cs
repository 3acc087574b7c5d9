/*
 * Centers a window in the working area of the screen that holds the window's current center point,
 * then clamps the result so the top-left never sits above or left of that area.
 */
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    /// <summary>
    /// Centers the window within the working area of the screen that contains it
    /// </summary>
    internal sealed class CenterScreenWindowPositionStrategy : IWindowStrategy
    {
        private readonly IScreenService _screenService;

        /// <summary>
        /// Creates instance of the type
        /// </summary>
        /// <param name="screenService"><see cref="IScreenService"/></param>
        public CenterScreenWindowPositionStrategy(IScreenService screenService)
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
            IWindow window = context.ComponentWindow;
            Rect workArea = GetScreenWorkArea(window);
            double top = workArea.Top + (workArea.Height - window.Height) / 2;
            double left = workArea.Left + (workArea.Width - window.Width) / 2;
            // A window larger than the area gives a negative offset; for example, an area with top
            // 0 and height 800 and a window 1000 high give top -100, which is clamped to 0, so
            // only the bottom and right edges can overflow.
            if (top < workArea.Top)
            {
                top = workArea.Top;
            }

            if (left < workArea.Left)
            {
                left = workArea.Left;
            }
            
            window.Location = new Point(left, top);
        }

        /// <summary>
        /// The screen is chosen from the window's center, which is computed from its current Left,
        /// Top, Width and Height before it is moved.
        /// </summary>
        private Rect GetScreenWorkArea(IWindow window)
        {
            Point screenPoint = new Point(window.Left + window.Width / 2, window.Top + window.Height / 2);
            return _screenService.GetScreenWorkingAreaFromPoint(screenPoint);
        }
    }
}
