/*
 * Places the windows of one family in a cascade. Each new window goes one ladder step right and
 * down from the last one placed or moved. When no family window is open, it goes to the last
 * position a family window was moved to, or to the initial strategy if none was ever moved. One
 * FamilyWindowPositionStrategy per family key is kept for the life of this object and holds those
 * positions and a count of open windows. After placement, a correction strategy may re-apply
 * either the configured position strategy or the last moved position.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    /// <summary>
    /// Adjust position of a window relative to the last known position in specified direction 
    /// </summary>
    internal sealed class LastMovedWindowPositionStrategy : IWindowStrategy
    {
        /// <summary>
        /// Holds the cascade state of one family: _lastWindowPosition is where the newest family
        /// window was put or moved and is cleared when no family window remains open, while
        /// _lastMovedWindowPosition outlives that and remembers the last place a window was moved.
        /// </summary>
        private sealed class FamilyWindowPositionStrategy : IWindowStrategy
        {
            private readonly Vector _ladder;

            private readonly IWindowStrategy _initialPositionStrategy;

            private readonly IWindowStrategy _positionStrategy;
            
            private readonly ICorrectionWindowPositionStrategy _correctionPositionStrategy;

            private Point? _lastWindowPosition;

            private Point? _lastMovedWindowPosition;

            private int _windowCount;

            public FamilyWindowPositionStrategy(LastMovedWindowPositionStrategy owner)
            {
                _ladder = owner._ladder;
                _initialPositionStrategy = owner._initialPositionStrategy;
                _positionStrategy = owner._positionStrategy;
                _correctionPositionStrategy = owner._correctionPositionStrategy;
            }

            public void Apply(WindowStrategyContext context)
            {
                GetNextPositionStrategy().Apply(context);
                // GetStrategy decides what the correction may re-apply: the configured position
                // strategy until a family window has been moved, and after that a fixed point at
                // the last moved position.
                _correctionPositionStrategy.Apply(context, GetStrategy());
                IWindow window = context.ComponentWindow;
                // Recorded after correction, so the next window cascades from where this one
                // really ended up.
                _lastWindowPosition = new Point(window.Left, window.Top);
                BindWindow(window);
            }

            private IWindowStrategy GetStrategy()
            {
                if (!_lastMovedWindowPosition.HasValue)
                {
                    return _positionStrategy;
                }

                return new PredefinedWindowPositionStrategy(_lastMovedWindowPosition.Value);
            }

            /// <summary>
            /// Example with a ladder of (27,27): a window placed at (100,100) makes the next one
            /// open at (127,127), then at (154,154).
            /// </summary>
            private IWindowStrategy GetNextPositionStrategy()
            {
                if (_lastWindowPosition.HasValue)
                {
                    return new PredefinedWindowPositionStrategy(_lastWindowPosition.Value + _ladder);
                }

                if (_lastMovedWindowPosition.HasValue)
                {
                    return new PredefinedWindowPositionStrategy(_lastMovedWindowPosition.Value);
                }
                
                return _initialPositionStrategy;
            }

            private void BindWindow(IWindow componentWindow)
            {
                // Each bound window adds to the count, and WindowClosed subtracts from it,
                // clearing the cascade position when the count reaches zero.
                Interlocked.Increment(ref _windowCount);
                componentWindow.Closed += WindowClosed;
                componentWindow.LocationChanged += WindowLocationChanged;
            }

            private void WindowClosed(object sender, System.EventArgs e)
            {
                var window = (IWindow)sender;
                if (Interlocked.Decrement(ref _windowCount) == 0)
                {
                    _lastWindowPosition = null;
                }
                
                window.Closed -= WindowClosed;
                window.LocationChanged -= WindowLocationChanged;
            }

            /// <summary>
            /// Every move updates both positions, so the next window cascades from the moved one,
            /// and a later first window reopens at that point.
            /// </summary>
            private void WindowLocationChanged(object sender, System.EventArgs e)
            {
                var window = (IWindow)sender;
                _lastWindowPosition = window.Location;
                _lastMovedWindowPosition = _lastWindowPosition;
            }
        }
        
        private readonly IWindowStrategy _initialPositionStrategy;

        private readonly Vector _ladder;

        private readonly IWindowStrategy _positionStrategy;

        private readonly ICorrectionWindowPositionStrategy _correctionPositionStrategy;

        private readonly ConcurrentDictionary<UiKey, FamilyWindowPositionStrategy> _families;

        public LastMovedWindowPositionStrategy(IWindowStrategy initialPositionStrategy, IWindowStrategy positionStrategy, ICorrectionWindowPositionStrategy correctionPositionStrategy, Vector ladder)
        {
            Guard.ArgumentIsNotNull(positionStrategy, "positionStrategy");
            Guard.ArgumentIsNotNull(correctionPositionStrategy, "correctionPositionStrategy");
            Guard.ArgumentIsNotNull(initialPositionStrategy, "initialPositionStrategy");
            _initialPositionStrategy = initialPositionStrategy;
            _ladder = ladder;
            _positionStrategy = positionStrategy;
            _correctionPositionStrategy = correctionPositionStrategy;
            _families = new ConcurrentDictionary<UiKey, FamilyWindowPositionStrategy>();
        }
        
        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
            // Family state is created lazily, one instance per FamilyKey; under contention
            // GetOrAdd may call the factory more than once, but only one instance is stored.
            FamilyWindowPositionStrategy familyWindowPositionStrategy = _families.GetOrAdd(context.FamilyKey, _ => CreateFamilyWindowPositionStrategy());
            IWindowStrategyControllerPart controller;
            // Without a controller part the family strategy always runs; with one, it runs only
            // when the controller allows positioning.
            if (!context.ComponentController.TryGetController(out controller))
            {
                familyWindowPositionStrategy.Apply(context);
                return;
            }

            if (!controller.ShouldApplyPositionStrategy) return;
            familyWindowPositionStrategy.Apply(context);
        }

        private FamilyWindowPositionStrategy CreateFamilyWindowPositionStrategy() => new FamilyWindowPositionStrategy(this);
    }
}
