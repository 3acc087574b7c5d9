/*
 * Runs a fixed list of correction strategies one after another against the same context and base
 * strategy, so each correction sees the window as the previous one left it.
 */
using System.Linq;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Modularity;

namespace GarlaTro.UI.Windows.Strategies
{
    /// <summary>
    /// Applies multiple correction window position strategies in order
    /// </summary>
    internal sealed class AggregateCorrectionWindowPositionStrategy : ICorrectionWindowPositionStrategy
    {
        private readonly ICorrectionWindowPositionStrategy[] _strategies;

        public AggregateCorrectionWindowPositionStrategy(params ICorrectionWindowPositionStrategy[] strategies)
        {
            Guard.ArgumentIsNotNull(strategies, "strategies");
            // The params array is copied, so later changes to the caller's array do not reach this
            // list; an empty list makes Apply do nothing.
            _strategies = strategies.ToArray();
        }

        public void Apply(WindowStrategyContext context, IWindowStrategy strategy)
        {
            Guard.ArgumentIsNotNull(context, "context");
            foreach (ICorrectionWindowPositionStrategy correctionWindowPositionStrategy in _strategies)
            {
                correctionWindowPositionStrategy.Apply(context, strategy);
            }
        }
    }
}
