/*
 * Cascades windows that share a family key and owner window. The first window gets the default
 * position, and each later one is placed at the previous window's top-left plus the ladder vector.
 * State is kept per (family, owner) pair in nested strategy objects, created on first use and
 * never removed from the dictionary. After every placement, the correction strategy can re-run the
 * default strategy when the window is off screen. The position the window finally has becomes the
 * base for the next one. When every window placed in a family has closed, that family starts again
 * from the default position.
 */
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.UI.Contracts.Windows;

using System.Collections.Concurrent;
using System.Threading;
using System.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    internal sealed class WindowPositionStrategy : IWindowStrategy
    {
        /// <summary>
        /// Offset added to the last placed position. Example: with (20, 20), windows land at (100,
        /// 100), (120, 120), (140, 140).
        /// </summary>
        private readonly Vector _ladder;
        private readonly IWindowStrategy _defaultPositionStrategy;
        private readonly ICorrectionWindowPositionStrategy _correctionPositionStrategy;
        /// <summary>
        /// Keyed by the family key together with the owner window, so the same family under
        /// different owners cascades independently.
        /// </summary>
        private readonly ConcurrentDictionary<FamilyAndOwnerWindowKey, FamilyWindowPositionStrategy> _families;

        #region Constructors

        public WindowPositionStrategy(IWindowStrategy defaultPositionStrategy,
                                      ICorrectionWindowPositionStrategy correctionPositionStrategy,
                                      Vector ladder)
        {
            Guard.ArgumentIsNotNull(defaultPositionStrategy, nameof(defaultPositionStrategy));
            Guard.ArgumentIsNotNull(correctionPositionStrategy, nameof(correctionPositionStrategy));

            _ladder = ladder;
            _defaultPositionStrategy = defaultPositionStrategy;
            _correctionPositionStrategy = correctionPositionStrategy;
            _families = new ConcurrentDictionary<FamilyAndOwnerWindowKey, FamilyWindowPositionStrategy>();
        }

        #endregion Constructors

        #region IWindowStrategy

        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));

            var key = new FamilyAndOwnerWindowKey(context.FamilyKey, context.OwnerWindow);

            // GetOrAdd returns the existing family state when the key is already present, so every
            // later window of that family continues the same cascade.
            _families.GetOrAdd(key, _ =>
            {
                return CreateFamilyWindowPositionStrategy();
            })
            .Apply(context);
        }

        #endregion IWindowStrategy

        #region Helper Methods

        private FamilyWindowPositionStrategy CreateFamilyWindowPositionStrategy()
        {
            return new FamilyWindowPositionStrategy(this);
        }

        #endregion Helper Methods

        #region Nested Types

        private sealed class FamilyWindowPositionStrategy : IWindowStrategy
        {
            private readonly Vector _ladder;
            private readonly IWindowStrategy _defaultPositionStrategy;
            private readonly ICorrectionWindowPositionStrategy _correctionPositionStrategy;
            /// <summary>
            /// Number of windows placed by this family that have not closed yet. It is raised once
            /// per Apply and lowered once per Closed.
            /// </summary>
            private int _windowCount;
            /// <summary>
            /// Null means the next window uses the default strategy instead of a laddered point.
            /// </summary>
            private Point? _lastMovedWindowPosition;

            public FamilyWindowPositionStrategy(WindowPositionStrategy owner)
            {
                _ladder = owner._ladder;
                _defaultPositionStrategy = owner._defaultPositionStrategy;
                _correctionPositionStrategy = owner._correctionPositionStrategy;
            }

            public void Apply(WindowStrategyContext context)
            {
                GetNextPositionStrategy().Apply(context);
                // Correction runs after the chosen strategy and falls back to the default
                // strategy, so a cascaded window that has stepped off screen is repositioned from
                // scratch.
                _correctionPositionStrategy.Apply(context, _defaultPositionStrategy);

                IWindow window = context.ComponentWindow;
                // Recorded after correction, so the next window ladders from where this one
                // actually ended up.
                _lastMovedWindowPosition = new Point(window.Left, window.Top);

                BindWindow(window);
            }

            private IWindowStrategy GetNextPositionStrategy()
            {
                if (!_lastMovedWindowPosition.HasValue)
                {
                    return _defaultPositionStrategy;
                }

                // A new fixed-point strategy is built for each call from the last position plus
                // the ladder.
                var newStrategy = new PredefinedWindowPositionStrategy(_lastMovedWindowPosition.Value + _ladder);

                return newStrategy;
            }

            private void BindWindow(IWindow componentWindow)
            {
                Interlocked.Increment(ref _windowCount);
                componentWindow.Closed += WindowClosed;
            }

            private void WindowClosed(object sender, System.EventArgs e)
            {
                IWindow window = (IWindow)sender;
                window.Closed -= WindowClosed;

                // The cascade resets only when the count reaches zero. Example: open A and B
                // (count 2), then close A (count 1); the next window still ladders from B. Closing
                // both resets it to the default position.
                if (Interlocked.Decrement(ref _windowCount) == 0)
                {
                    _lastMovedWindowPosition = null;
                }
            }
        }

        #endregion Nested Types
    }
}
