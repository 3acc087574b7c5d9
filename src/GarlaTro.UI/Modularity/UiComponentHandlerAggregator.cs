/*
 * Fans one component context out to every registered handler and returns a single task that ends
 * once all handler tasks have ended.
 */
namespace GarlaTro.UI.Modularity
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts.Modularity;

    public sealed class UiComponentHandlerAggregator : IUiComponentHandler
    {
        private readonly IUiComponentHandler[] _handlers;
        private readonly TaskFactory _backgroundTaskFactory;

        public UiComponentHandlerAggregator(IUiComponentHandler[] handlers, TaskFactory backgroundTaskFactory)
        {
            Guard.ArgumentIsNotNull(handlers, nameof(handlers));
            Guard.ArgumentIsNotNull(backgroundTaskFactory, nameof(backgroundTaskFactory));

            _handlers = handlers;
            _backgroundTaskFactory = backgroundTaskFactory;
        }

        public Task HandleAsync(IUiComponentHandlerContext component)
        {
            // With no handlers an already completed task is returned at once.
            if (_handlers.Length == 0)
            {
                return ThreadingExtensions.TrueTask;
            }

            var tasks = new List<Task>(_handlers.Length);
            foreach (var item in _handlers)
            {
                // A handler that throws synchronously becomes a faulted task, so the remaining
                // handlers still run.
                try
                {
                    var handler = item.HandleAsync(component);
                    tasks.Add(handler);
                }
                catch (Exception exception)
                {
                    tasks.Add(ThreadingExtensions.FromException<object>(exception));
                }
            }

            // The continuation ignores its antecedents and does nothing, so the returned task
            // completes on the background factory's scheduler once every handler task has ended,
            // faulted ones included, without carrying their exceptions.
            return _backgroundTaskFactory.ContinueWhenAll(tasks.ToArray(), _ => { });
        }
    }
}
