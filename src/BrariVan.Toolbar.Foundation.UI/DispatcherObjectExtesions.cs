/*
 * Extension methods run work on a DispatcherObject's dispatcher thread and report the outcome
 * through tasks. The Task-returning overloads for Func<Task> and Action always queue with
 * BeginInvoke and settle a completion source from the queued callback, so they run later even when
 * called on the UI thread. InvokeInDispatcher and the Func<T> overload instead run inline when
 * CheckAccess shows the caller already owns the dispatcher. InnerInvokeInDispatcherAsync maps the
 * inner task's canceled, faulted or completed state onto the outer task.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation.UI
{
    public static class DispatcherObjectExtesions
    {
        public static Task InvokeInDispatcherAsync(this DispatcherObject dispatcherObject, Func<Task> action, DispatcherPriority dispatcherPriority = DispatcherPriority.Normal)
        {
            var completionSource = new TaskCompletionSource();
            dispatcherObject.Dispatcher.BeginInvoke((Action) (() =>
            {
                InnerInvokeInDispatcherAsync(action, completionSource);
            }), dispatcherPriority);
            return completionSource.Task;
        }

        /// <summary>
        /// Runs synchronously on the owning thread; otherwise it returns before the action runs and
        /// reports no outcome to the caller.
        /// </summary>
        public static void InvokeInDispatcher(this DispatcherObject dispatcherObject, Action action, DispatcherPriority dispatcherPriority = DispatcherPriority.Normal)
        {
            if (dispatcherObject.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcherObject.Dispatcher.BeginInvoke(dispatcherPriority, action);
            }
        }

        public static async Task<T> InvokeInDispatcherAsync<T>(this DispatcherObject dispatcherObject, Func<T> action, DispatcherPriority dispatcherPriority = DispatcherPriority.Normal)
        {
            if (dispatcherObject.Dispatcher.CheckAccess())
            {
                return action();
            }
            // Awaiting the DispatcherOperation carries the result or exception back to the caller.
            return await dispatcherObject.Dispatcher.InvokeAsync(action, dispatcherPriority);
        }

        public static Task InvokeInDispatcherAsync(this DispatcherObject dispatcherObject, Action action, DispatcherPriority dispatcherPriority = DispatcherPriority.Normal)
        {
            var completionSource = new TaskCompletionSource();
            dispatcherObject.Dispatcher.BeginInvoke((Action) (() =>
            {
                try
                {
                    action();
                    // Complete runs only if action returns, so each source is settled exactly
                    // once.
                    completionSource.Complete();
                }
                catch (Exception e)
                {
                    completionSource.SetException(e);
                }
            }), dispatcherPriority);
            return completionSource.Task;
        }

        private static void InnerInvokeInDispatcherAsync(Func<Task> action, TaskCompletionSource taskCompletionSource)
        {
            try
            {
                // Synchronous throws from action are caught below; a faulted task passes only its
                // first inner exception, so callers see the original exception type rather than an
                // AggregateException.
                action().ContinueWith(t =>
                {
                    if (t.IsCanceled)
                    {
                        taskCompletionSource.SetCanceled();
                    }
                    else
                    {
                        if (t.IsFaulted && t.Exception != null)
                        {
                            taskCompletionSource.SetException(t.Exception.InnerException);
                        }
                        else
                        {
                            taskCompletionSource.Complete();
                        }
                    }
                });
            }
            catch (Exception e)
            {
                taskCompletionSource.SetException(e);
            }
        }
    }
}
