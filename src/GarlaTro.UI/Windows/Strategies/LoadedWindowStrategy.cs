/*
 * Delays the wrapped strategy until the component window has loaded: it runs at once if the window
 * is already loaded, and otherwise from a Loaded handler that fires a single time.
 */
using System;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;

namespace GarlaTro.UI.Windows.Strategies
{
    /// <summary>
    /// Applies the window strategy once the window is loaded
    /// </summary>
    public sealed class LoadedWindowStrategy : IWindowStrategy
    {
        private readonly IWindowStrategy _strategy;

        public LoadedWindowStrategy(IWindowStrategy strategy)
        {
            Guard.ArgumentIsNotNull(strategy, "strategy");
            _strategy = strategy;
        }

        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
            if (context.ComponentWindow.IsLoaded)
            {
                _strategy.Apply(context);
                return;
            }

            // The handler is declared null first so the lambda can refer to itself and unsubscribe
            // before applying, which means each Apply call runs the strategy once.
            EventHandler componentLoadedEventHandler = null;
            componentLoadedEventHandler = (s, e) =>
            {
                context.ComponentWindow.Loaded -= componentLoadedEventHandler;
                _strategy.Apply(context);
            };

            context.ComponentWindow.Loaded += componentLoadedEventHandler;
        }
    }
}
