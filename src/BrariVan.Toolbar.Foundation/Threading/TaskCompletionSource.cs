using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Threading
{
    /// <summary>
    /// Helper class for manipilation with task completion sources.
    /// </summary>
    public class TaskCompletionSource
    {
        private readonly TaskCompletionSource<object> _tcs = new TaskCompletionSource<object>();

        /// <summary>
        /// Gets a task which is being completed.
        /// </summary>
        public Task Task { get { return _tcs.Task; } }


        /// <summary>
        /// Completes the task.
        /// </summary>
        public void Complete()
        {
            // Throws if the task is already completed; use TryComplete when several paths may race
            // to finish it.
            _tcs.SetResult(null);
        }

        /// <summary>
        /// 'Faults' the task with the specified Exception.
        /// </summary>
        public void SetException(Exception exception)
        {
            // Throws if the task is already completed, like Complete.
            _tcs.SetException(exception);
        }

        /// <summary>
        /// Attempts to complete the task.
        /// </summary>
        /// <returns><see langword="true"/> in case of success, <see langword="false"/> otherwise.</returns>
        public bool TryComplete()
        {
            return _tcs.TrySetResult(null);
        }

        /// <summary>
        /// Attemps to set 'faulted' state to the task.
        /// </summary>
        public void TrySetException(Exception exception)
        {
            // The success result is discarded, unlike the overload taking several exceptions.
            _tcs.TrySetException(exception);
        }

        /// <summary>
        /// Attemps to set 'faulted' state to the task.
        /// </summary>
        public bool TrySetException(IEnumerable<Exception> exceptions)
        {
            return _tcs.TrySetException(exceptions);
        }

        /// <summary>
        /// Moves the task to 'Cancelled' state.
        /// </summary>
        public void SetCanceled()
        {
            // Throws if the task is already completed; TrySetCanceled returns false instead.
            _tcs.SetCanceled();
        }

        /// <summary>
        /// Attempts to move the task to 'Cancelled' state.
        /// </summary>
        /// <returns><see langword="true"/> in case of success, <see langword="false"/> otherwise.</returns>
        public bool TrySetCanceled()
        {
            return _tcs.TrySetCanceled();
        }
    }
}
