/*
 * Runs an action synchronously and reports the outcome as a task: TaskHelper.TrueTask on success,
 * otherwise a faulted task.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Protocol
{
    internal static class TaskHelperEx
    {
        public static Task ExecuteAndWrap(Action action)
        {
            try
            {
                action();
                return TaskHelper.TrueTask;
            }
            catch (System.Exception ex)
            {
                // An exception that is already an AggregateException is passed as is rather than
                // wrapped a second time.
                return TaskHelper.FromException(ex as AggregateException ?? new AggregateException(ex));
            }
        }
    }
}
