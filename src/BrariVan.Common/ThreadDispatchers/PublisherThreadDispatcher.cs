using System;

namespace BrariVan.Common.ThreadDispatchers
{
    /// <summary>
    /// Dispatches any actions to publisher thread. In NET thread all actions are invoked at once.
    /// Thus, this class is just a persistence layer for a thread policy in the framework.
    /// </summary>
    internal class PublisherThreadDispatcher : IDispatcherFacade
    {
        /// <summary>
        /// Invokes the action in the current thread without any checks for deadlocks etc.
        /// </summary>
        /// <param name="action">the action to be dispatched.</param>
        /// <param name="description">the description of the action to dispatch.</param>
        /// <remarks>
        /// This method is public to be friend with the tests.
        /// </remarks>
        public virtual void Dispatch(Action action, String description)
        {
            // Runs synchronously on the caller's thread. Exceptions reach the caller with no
            // policy applied, and description is not used.
            action();
        }

        /// <summary>
        /// Creates the timer that invokes its tick event in the publisher thread.
        /// </summary>
        /// <param name="description">Text message to describe the timer.</param>
        /// <returns>
        /// the timer.
        /// </returns>
        public ITimer CreateTimer(String description = null)
        {
            // The base adapter is used unchanged, so Tick is raised on System.Threading.Timer pool
            // threads. The timer is not tied to any dispatcher disposal lock.
            return new PublisherThreadDispatcherTimerAdapter();
        }
    }
}
