/*
 * When the context has an owner window, creates an owner subscription that keeps the component
 * window's owner handle in step with later owner and region changes. The task factory is passed
 * through so the subscription can rebind the owner asynchronously after the owner window starts
 * closing.
 */
using BrariVan.Common;

using System.Threading.Tasks;

namespace GarlaTro.UI.Windows.Strategies.WindowOwnerStrategies
{
    internal sealed class OwnerSubscriptionWindowStrategy : IWindowStrategy
    {
        private readonly TaskFactory _taskFactory;

        #region Constructors

        public OwnerSubscriptionWindowStrategy(TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));

            _taskFactory = taskFactory;
        }

        #endregion Constructors

        #region IWindowStrategy

        public void Apply(WindowStrategyContext context)
        {
            if (context.OwnerWindow != null)
            {
                // Without an owner window nothing is created. The object is not kept; its
                // constructor attaches handlers to the window and controller events, and those
                // handlers keep it reachable until it closes itself.
                var ownerSubscription = new OwnerSubscription(context.UiRepository,
                                                              context.ComponentController,
                                                              context.OwnerController,
                                                              context.ComponentWindow,
                                                              context.OwnerWindow,
                                                              _taskFactory);
            }
        }

        #endregion IWindowStrategy
    }
}
