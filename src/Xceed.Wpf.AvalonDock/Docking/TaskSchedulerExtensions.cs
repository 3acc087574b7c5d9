/*
 * Runs an action as a continuation of an already-completed task on the given scheduler, and
 * returns the task for the action's completion.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal static class TaskSchedulerExtensions
    {
        public static Task TryStartSynchronously(this TaskScheduler taskScheduler, Action action)
        {
            return ThreadingExtensions.TrueTask.ContinueSynchronouslyWith(
                _ => action(),
                taskScheduler);
        }
    }
}
