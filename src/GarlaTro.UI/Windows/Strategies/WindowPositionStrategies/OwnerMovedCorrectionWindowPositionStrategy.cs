/*
 * Re-applies a given position strategy to a window when its owner has moved since the last call,
 * tracked separately for each family and owner pair. The first call for a pair subscribes to the
 * owner's LocationChanged and Closed events; later calls only check and reset a moved flag, so the
 * strategy runs at most once per batch of owner moves. Windows without an owner are ignored.
 */
using System.Collections.Concurrent;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.UI.Windows.Strategies.WindowPositionStrategies
{
    /// <summary>
    /// Re-applies the given position strategy when the owner window was moved
    /// </summary>
    internal sealed class OwnerMovedCorrectionWindowPositionStrategy : ICorrectionWindowPositionStrategy
    {
        private sealed class CorrectionWindowPositionStrategy : ICorrectionWindowPositionStrategy
        {
            /// <summary>
            /// Set by owner moves and cleared when used; the first Apply after creation does
            /// nothing because no move has been seen yet.
            /// </summary>
            private bool _isMoved;

            public CorrectionWindowPositionStrategy(IWindow window)
            {
                BindWindow(window);
            }

            public void Apply(WindowStrategyContext context, IWindowStrategy strategy)
            {
                if (_isMoved)
                {
                    _isMoved = false;
                    strategy.Apply(context);
                }
            }

            private void BindWindow(IWindow componentWindow)
            {
                componentWindow.Closed += WindowClosed;
                componentWindow.LocationChanged += WindowLocationChanged;
            }

            /// <summary>
            /// Only the event handlers are detached here; the dictionary entry for the pair is
            /// kept.
            /// </summary>
            private void WindowClosed(object sender, System.EventArgs e)
            {
                var window = (IWindow)sender;
                window.Closed -= WindowClosed;
                window.LocationChanged -= WindowLocationChanged;
            }

            private void WindowLocationChanged(object sender, System.EventArgs e)
            {
                _isMoved = true;
            }
        }

        /// <summary>
        /// Stores window strategies by owner and family keys
        /// </summary>
        private readonly ConcurrentDictionary<FamilyAndOwnerWindowKey, CorrectionWindowPositionStrategy> _strategies = new ConcurrentDictionary<FamilyAndOwnerWindowKey, CorrectionWindowPositionStrategy>();

        public void Apply(WindowStrategyContext context, IWindowStrategy strategy)
        {
            Guard.ArgumentIsNotNull(context, "context");
            if (context.OwnerWindow == null) return;

            var key = new FamilyAndOwnerWindowKey(context.FamilyKey, context.OwnerWindow);
            // The owner's events are bound only when the entry is first created for this family
            // and owner handle.
            CorrectionWindowPositionStrategy ownerWindowStrategy = _strategies.GetOrAdd(key, _ => new CorrectionWindowPositionStrategy(context.OwnerWindow));
            ownerWindowStrategy.Apply(context, strategy);
        }
    }
}
