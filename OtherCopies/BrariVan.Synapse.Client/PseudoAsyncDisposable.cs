namespace BrariVan.Synapse.Client
{
    using System;
    using System.Threading.Tasks;

    using Nito.AsyncEx;

    /// <summary>
    /// Pseudo async disposable
    /// </summary>
    internal class PseudoAsyncDisposable : IAsyncDisposable
    {
        /// <summary>
        /// The disposable
        /// </summary>
        private readonly IDisposable _disposable;

        /// <summary>
        /// Initializes a new instance of the <see cref="PseudoAsyncDisposable"/> class.
        /// </summary>
        /// <param name="disposable">The disposable.</param>
        public PseudoAsyncDisposable(IDisposable disposable)
        {
            this._disposable = disposable;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposal is synchronous and passed straight on; a null disposable given to the
            // constructor fails here.
            _disposable.Dispose();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources. Does not wait until the operation is completed marshalling back to this context.
        /// </summary>
        /// <returns>The task that is completed</returns>
        public Task DisposeAsync()
        {
            // The wrapped object is disposed synchronously on the caller's thread before the
            // already completed task is returned, so awaiting it never waits.
            _disposable.Dispose();
            return TaskConstants.Completed;
        }
    }
}
