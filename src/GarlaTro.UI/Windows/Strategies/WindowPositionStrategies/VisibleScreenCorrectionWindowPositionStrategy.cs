/*
 * Leaves the window where it is when both its top-left and bottom-right corners lie on a screen;
 * otherwise runs the fallback strategy passed in by the caller.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts;

using System.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    internal sealed class VisibleScreenCorrectionWindowPositionStrategy : ICorrectionWindowPositionStrategy
    {
        private readonly IScreenService _screenService;

        #region Constructors

        public VisibleScreenCorrectionWindowPositionStrategy(IScreenService screenService)
        {
            Guard.ArgumentIsNotNull(screenService, nameof(screenService));

            _screenService = screenService;
        }

        #endregion Constructors

        #region ICorrectionWindowPositionStrategy

        public void Apply(WindowStrategyContext context, IWindowStrategy strategy)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            IWindow window = context.ComponentWindow;
            Point windowTopLeft = new Point(window.Left, window.Top);
            Point windowBottomRight = new Point(window.Left + window.Width, window.Top + window.Height);

            // Only these two corners are tested. Each may be on a different screen, so a window
            // spanning two monitors passes, and so does one whose other two corners fall outside
            // every screen.
            if (_screenService.IsPointVisibleOnAnyScreen(windowTopLeft) &&
                _screenService.IsPointVisibleOnAnyScreen(windowBottomRight))
            {
                return;
            }

            // The outcome of the fallback is not checked again here.
            strategy.Apply(context);
        }

        #endregion ICorrectionWindowPositionStrategy
    }
}
