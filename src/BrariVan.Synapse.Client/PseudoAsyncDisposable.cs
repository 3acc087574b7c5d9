/*
 * Adapts a plain IDisposable to IAsyncDisposable so Disposer keeps both kinds in one stack.
 * DisposeAsync disposes synchronously, so an exception is thrown directly rather than returned in
 * a task.
 */
using System;
using System.Threading.Tasks;

using Nito.AsyncEx;

namespace BrariVan.Synapse.Client
{
    internal class PseudoAsyncDisposable : IAsyncDisposable, IDisposable
    {
        private readonly IDisposable _disposable;

        public PseudoAsyncDisposable(IDisposable disposable)
        {
            _disposable = disposable;
        }

        public void Dispose()
        {
            _disposable.Dispose();
        }

        public Task DisposeAsync()
        {
            _disposable.Dispose();
            return TaskConstants.Completed;
        }
    }
}
