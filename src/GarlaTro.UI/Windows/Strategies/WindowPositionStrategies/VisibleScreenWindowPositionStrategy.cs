/*
 * Pulls a window back inside the virtual screen when its normal-position rectangle has a corner
 * that is on no screen. The size is kept and only the top-left point moves. The corrected
 * rectangle is written through the window's placement rather than its Location.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts;

using GarlaTro.UI.WinAPI;

using System.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    internal sealed class VisibleScreenWindowPositionStrategy : IWindowPositionStrategy
    {
        private readonly IScreenService _screenService;

        #region Constructors

        public VisibleScreenWindowPositionStrategy(IScreenService screenService)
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
            LogicalWindowPlacement placement = window.WindowPlacement;
            // NormalPosition is tested rather than Left and Top, so this correction applies to the
            // restored bounds stored in the placement.
            Rect windowRect = placement.NormalPosition;

            if (_screenService.IsPointVisibleOnAnyScreen(windowRect.TopLeft) &&
                _screenService.IsPointVisibleOnAnyScreen(windowRect.BottomRight))
            {
                return;
            }

            Rect screenArea = _screenService.GetVirtualScreenBounds();

            placement.NormalPosition = new Rect(CorrectTopLeftPosition(screenArea, windowRect), windowRect.Size);

            // Assigning the placement back is what applies the corrected bounds to the window.
            window.WindowPlacement = placement;
        }

        #endregion IWindowStrategy

        #region Helper Methods

        /// <summary>
        /// Rect is a value type, so windowRect is a local copy and Offset only changes this copy.
        /// Right and bottom are pulled in first, then top and left, so a window larger than the
        /// screen ends up with its top-left at the screen's top-left. Example: on a screen from 0
        /// to 1920, a window at Left 1800 that is 400 wide moves to 1520. One that is 2500 wide at
        /// Left 100 first moves to -580, and the left check then moves it to 0.
        /// </summary>
        private static Point CorrectTopLeftPosition(Rect screenArea, Rect windowRect)
        {
            if (windowRect.Right > screenArea.Right)
            {
                windowRect.Offset(screenArea.Right - windowRect.Right, 0);
            }

            if (windowRect.Bottom > screenArea.Bottom)
            {
                windowRect.Offset(0, (screenArea.Bottom - windowRect.Bottom));
            }

            if (windowRect.Top < screenArea.Top)
            {
                windowRect.Offset(0, screenArea.Top - windowRect.Top);
            }

            if (windowRect.Left < screenArea.Left)
            {
                windowRect.Offset(screenArea.Left - windowRect.Left, 0);
            }

            return windowRect.TopLeft;
        }

        #endregion Helper Methods
    }
}
