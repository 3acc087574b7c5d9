using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    /// <summary>
    /// Centers the window within the working area of the screen under the mouse cursor
    /// </summary>
    internal sealed class CenterPrimaryScreenWindowPositionStrategy : IWindowPositionStrategy
    {
        private readonly IScreenService _screenService;

        /// <summary>
        /// Creates instance of the type
        /// </summary>
        /// <param name="screenService"><see cref="IScreenService"/></param>
        public CenterPrimaryScreenWindowPositionStrategy(IScreenService screenService)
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
            // The screen under the mouse cursor, which need not be the primary one.
            Rect workArea = _screenService.GetScreenWorkingAreaFromMousePosition();
            double top = workArea.Top + (workArea.Height - window.Height) / 2;
            double left = workArea.Left + (workArea.Width - window.Width) / 2;
            // Only top and left are clamped, so a window larger than the area stays anchored at
            // its top-left. Example: area height 1040 at top 0 and window height 1200 give -80,
            // clamped to 0.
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
    }
}
