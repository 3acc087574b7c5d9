/*
 * Queues the wrapped strategy on the given task factory instead of running it inline, so Apply
 * returns before positioning happens and the factory's scheduler decides where and when it runs.
 */
using System.Threading.Tasks;
using BrariVan.Common;

namespace GarlaTro.UI.Windows.Strategies
{
    internal sealed class SchedulerWindowStrategyDecorator : IWindowStrategy
    {
        private readonly IWindowStrategy _strategy;

        private readonly TaskFactory _taskFactory;

        public SchedulerWindowStrategyDecorator(IWindowStrategy strategy, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(strategy, "strategy");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
            _strategy = strategy;
            _taskFactory = taskFactory;
        }

        public void Apply(WindowStrategyContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
            _taskFactory.StartNew(()=>_strategy.Apply(context));
        }
    }
}
