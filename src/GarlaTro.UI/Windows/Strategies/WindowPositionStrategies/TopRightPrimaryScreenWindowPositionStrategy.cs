/*
 * Moves the window to the top-right corner of the working area that the screen service returns for
 * the current mouse position. The top edge matches the work area top.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts;

using System.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    internal sealed class TopRightPrimaryScreenWindowPositionStrategy : IWindowPositionStrategy
    {
        private readonly IScreenService _screenService;

        #region Constructors

        public TopRightPrimaryScreenWindowPositionStrategy(IScreenService screenService)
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
            
            Rect workArea = _screenService.GetScreenWorkingAreaFromMousePosition();
            double top = workArea.Top;
            // Example: work area Left 0 and Width 1920 with a window Width of 400 gives x = 1520.
            // A window 2000 wide would give -80, which the next check clamps to 0 so the left edge
            // stays in the work area.
            double right = workArea.Left + workArea.Width - window.Width;

            if (right < workArea.Left)
            {
                right = workArea.Left;
            }

            window.Location = new Point(right, top);
        }

        #endregion IWindowStrategy
    }
}
