using System;
using System.Threading.Tasks;

namespace BrariVan.Common.Extensions
{
    /// <summary>
    /// Continuations of a task factory over several tasks, in the forms its callers use: two typed
    /// tasks handed to the continuation as they are, and a plain wait for all.
    /// </summary>
    public static class TaskFactoryContinuationExtensions
    {
        /// <summary>
        /// Runs the continuation with both tasks once both have finished, whether they succeeded,
        /// failed or were cancelled; the continuation reads their results.
        /// </summary>
        public static Task<TResult> ContinueWhenAll<T1, T2, TResult>(this TaskFactory taskFactory, Task<T1> first, Task<T2> second,
            Func<Task<T1>, Task<T2>, TResult> continuation)
        {
            return taskFactory.ContinueWhenAll(new Task[] { first, second }, _ => continuation(first, second));
        }

        /// <summary>
        /// A task that finishes when all the tasks have; it faults with their errors if any failed.
        /// Nothing runs after them, so the factory's scheduler takes no part.
        /// </summary>
        public static Task WhenAll(this TaskFactory taskFactory, params Task[] tasks)
        {
            return Task.WhenAll(tasks);
        }
    }
}
