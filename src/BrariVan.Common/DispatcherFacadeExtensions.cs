namespace BrariVan.Common
{
    using System;
    using System.Reactive.Concurrency;
    using System.Threading;
    using ThreadDispatchers;
    using Instrumentation;

    /// <summary>
    /// Extension sypport for <see cref="IDispatcherFacade"/>.
    /// </summary>
    public static class DispatcherFacadeExtensions
    {
        /// <summary>
        /// Converts the specified dispatcher to a scheduler.
        /// </summary>
        /// <param name="dispatcherFacade">The dispatcher.</param>
        /// <returns>The scheduling adapter for a <see cref="IDispatcherFacade"/>.</returns>
        public static IScheduler AsScheduler(this IDispatcherFacade dispatcherFacade)
        {
            Guard.ArgumentIsNotNull(dispatcherFacade, "dispatcherFacade");

            // A facade that already is a scheduler is returned directly. The check below compares
            // exact types, so a class derived from PublisherThreadDispatcher gets the adapter.
            var scheduler = dispatcherFacade as IScheduler;
            if (scheduler != null)
            {
                return scheduler;
            }

            // If the dispatcher is of type PublisherThreadDispatcher, use Scheduler.Immediate
            return dispatcherFacade.GetType() == typeof(PublisherThreadDispatcher)
                 ? Scheduler.Immediate
                 : new ReactiveSchedulerDispatcherAdapter(dispatcherFacade);
        }

        /// <summary>Synchroniouses dispatching the specified action.</summary>
        /// <param name="dispatcherFacade">The dispatcher.</param>
        /// <param name="action">The action.</param>
        /// <param name="description">The description.</param>
        public static void SynchroniousDispatch(this IDispatcherFacade dispatcherFacade, Action action, string description)
        {
            // Used to tell whether the dispatcher ran the action inline on this thread.
            var callingthreadId = Thread.CurrentThread.ManagedThreadId;

            using (var are = new ManualResetEventSlim(false))
            {
                dispatcherFacade.Dispatch(
                    () =>
                        {
                            // For an inline run, the signal is set first, because the Wait below
                            // only starts after Dispatch has returned.
                            if (Thread.CurrentThread.ManagedThreadId == callingthreadId)
                            {
                                are.Set();
                            }

                            try
                            {
                                action();
                            }
                            finally
                            {
                                // For a run on another thread, the signal is set only after the
                                // action, so the caller stays blocked until the action has finished.
                                if (Thread.CurrentThread.ManagedThreadId != callingthreadId)
                                {
                                    are.Set();
                                }
                            }
                        },
                    description);

                // Blocks with no timeout. The action must run inline or on another thread for this
                // call to return.
                are.Wait();
            }
        }
    }
}
