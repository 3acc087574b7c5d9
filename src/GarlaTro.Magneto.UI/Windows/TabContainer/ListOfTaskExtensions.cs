/*
 * Combines a list of tasks into one task that completes when all of them do and faults with their
 * aggregated exceptions. The list passed in is modified in place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;

namespace GarlaTro.Magneto.UI.Windows.TabContainer
{
    internal static class ListOfTaskExtensions
    {
        public static Task ContinueWhenAll(this TaskFactory taskFactory, List<Task> taskList)
        {
            // drop tasks that already completed without an exception
            for (var i = taskList.Count - 1; i >= 0; i--)
            {
                var task = taskList[i];
                // Canceled tasks also match here, because their Exception is null; faulted tasks
                // stay, so their errors reach the result. Walking backwards means RemoveAt never
                // shifts an index not yet visited.
                if (task.IsCompleted && task.Exception == null)
                {
                    taskList.RemoveAt(i);
                }
            }

            if (taskList.Count == 0)
            {
                return ThreadingExtensions.TrueTask;
            }

            if (taskList.Count == 1)
            {
                // A single remaining task is returned as it is rather than wrapped, so its own
                // fault or cancellation passes straight through.
                return taskList[0];
            }

            return taskFactory.ContinueWhenAll(taskList.ToArray(), tasks =>
                                                                   {
                                                                       var exception = tasks.AggregateExceptions();
                                                                       if (exception != null)
                                                                       {
                                                                           throw exception;
                                                                       }
                                                                   });
        }
    }
}
