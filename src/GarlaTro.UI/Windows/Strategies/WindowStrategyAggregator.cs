/*
 * Applies a fixed sequence of window strategies in order to the same context, each seeing the
 * window as the previous one left it. The params constructor forwards to the enumerable one, which
 * copies the sequence once, so later changes to the source are not seen.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Common;

namespace GarlaTro.UI.Windows.Strategies
{
    /// <summary>
    /// Defines aggregated window position startegy
    /// </summary>
    public sealed class WindowStrategyAggregator : IWindowStrategy
    {
        private readonly IWindowStrategy[] _strategies;

        public WindowStrategyAggregator(params IWindowStrategy[] strategies)
            : this((IEnumerable<IWindowStrategy>)strategies)
        {
        }

        public WindowStrategyAggregator(IEnumerable<IWindowStrategy> strategies)
        {
            Guard.ArgumentIsNotNull(strategies, "strategies");
            _strategies = strategies.ToArray();
        }

        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
            foreach (IWindowStrategy windowPositionStrategy in _strategies)
            {
                windowPositionStrategy.Apply(context);
            }
        }
    }
}
