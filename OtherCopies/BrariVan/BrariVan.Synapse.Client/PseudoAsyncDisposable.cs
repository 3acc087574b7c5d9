/*
 * Adapts a synchronous disposable to the async disposal interface, so that Disposer can stack it
 * with its async resources.
 */
using System;
using System.Threading.Tasks;

using Nito.AsyncEx;
using Nito.AsyncEx.Synchronous;

namespace BrariVan.Synapse.Client
{
    /// <summary>
    /// Adapter of <see cref="IDisposable"/> to <see cref="IAsyncDisposable"/>
    /// </summary>
    internal class PseudoAsyncDisposable : IAsyncDisposable
    {
        readonly IDisposable _disposable;
        public PseudoAsyncDisposable(IDisposable disposable)
        {
            _disposable = disposable;
        }
        public void Dispose()
        {
            _disposable.Dispose();
        }

        /// <summary>
        /// Disposes synchronously before returning an already-completed task, so an exception from
        /// Dispose is thrown directly rather than through the task.
        /// </summary>
        public Task DisposeAsync()
        {
            _disposable.Dispose();
            return TaskConstants.Completed;
        }
    }
}
