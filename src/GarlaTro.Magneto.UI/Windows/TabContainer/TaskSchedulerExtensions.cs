/*
 * Runs a function as a continuation of an already completed task on the given scheduler and
 * returns its result as a task.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal static class TaskSchedulerExtensions
    {
        public static Task<T> TryStartSynchronously<T>(this TaskScheduler taskScheduler, Func<T> action)
        {
            return ThreadingExtensions.TrueTask.ContinueSynchronouslyWith(_ => action(), taskScheduler);
        }
    }
}
