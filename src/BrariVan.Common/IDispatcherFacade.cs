namespace BrariVan.Common
{
    using System;

    /// <summary>
    /// Runs actions and timer ticks on the thread (or thread pool) a dispatcher stands for: the UI
    /// thread, a background thread, or the publisher's own thread.
    /// </summary>
    public interface IDispatcherFacade
    {
        /// <summary>
        /// Dispatches the action to the dispatcher's thread.
        /// </summary>
        /// <param name="action">The action to run.</param>
        /// <param name="description">The description of the action, for logs.</param>
        void Dispatch(Action action, string description);

        /// <summary>
        /// Creates a timer whose ticks are raised on the dispatcher's thread.
        /// </summary>
        /// <param name="description">Text to describe the timer.</param>
        ITimer CreateTimer(string description = null);
    }
}
