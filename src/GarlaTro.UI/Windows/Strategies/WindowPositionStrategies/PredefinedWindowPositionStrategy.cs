using System.Windows;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    /// <summary>
    /// Places the window at a fixed top-left point, in the same units as the window's Left and Top.
    /// Used for cascading and for returning to a remembered position.
    /// </summary>
    internal sealed class PredefinedWindowPositionStrategy : IWindowStrategy
    {
        private readonly Point _position;

        /// <summary>
        /// Creates instance of the type
        /// </summary>
        /// <param name="positionX">Horizontal position of the window</param>
        /// <param name="positionY">Vertical position of the window</param>
        public PredefinedWindowPositionStrategy(double positionX, double positionY) : this(new Point(positionX, positionY))
        {
        }

        /// <summary>
        /// Creates instance of the type
        /// </summary>
        /// <param name="position"><see cref="Point"/></param>
        public PredefinedWindowPositionStrategy(Point position)
        {
            _position = position;
        }

        /// <summary>
        /// Performs window positioning
        /// </summary>
        public void Apply(WindowStrategyContext context)
        {
            // Only the location is set. Size and window state are left as they are.
            context.ComponentWindow.Location = _position;
        }
    }
}
