/*
 * Moves the window to the top-right corner of the working area of the screen that contains the
 * window's current center, so the window stays on the screen it is already on. When the window is
 * wider than the work area, x is clamped to the work-area left.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts;

using System.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    internal sealed class TopRightScreenWindowPositionStrategy : IWindowStrategy
    {
        private readonly IScreenService _screenService;

        #region Constructors

        public TopRightScreenWindowPositionStrategy(IScreenService screenService)
        {
            Guard.ArgumentIsNotNull(screenService, nameof(screenService));

            _screenService = screenService;
        }

        #endregion Constructors

        #region IWindowStrategy

        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            IWindow window = context.ComponentWindow;

            // The screen is chosen from the window's current bounds, so the window must already
            // have a meaningful position and size before Apply runs.
            Rect workArea = GetScreenWorkArea(window);
            double top = workArea.Top;
            double right = workArea.Left + workArea.Width - window.Width;

            if (right < workArea.Left)
            {
                right = workArea.Left;
            }

            window.Location = new Point(right, top);
        }

        #endregion IWindowStrategy

        #region Helper Methods

        /// <summary>
        /// Example: a window at Left 2000, Top 100, sized 400 by 300, has its center at (2200,
        /// 250), and the work area of the screen containing that point is returned.
        /// </summary>
        private Rect GetScreenWorkArea(IWindow window)
        {
            // Calculate the center of the window
            Point center = new Point(window.Left + (window.Width / 2.0),
                                     window.Top + (window.Height / 2.0));

            // Return the working area of the screen containing the window center
            return _screenService.GetScreenWorkingAreaFromPoint(center);
        }

        #endregion Helper Methods
    }
}
