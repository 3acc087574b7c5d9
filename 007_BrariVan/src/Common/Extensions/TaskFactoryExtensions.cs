using System;
using System.Threading.Tasks;

namespace BrariVan.Common.Extensions
{
    /// <summary>
    /// Continuations of two tasks of different result types on a task factory.
    /// </summary>
    public static class TaskFactoryExtensions
    {
        /// <summary>
        /// Runs the continuation, with the factory's scheduler and options, once both tasks have
        /// finished (faulted or cancelled ones too); it reads the results from the tasks.
        /// </summary>
        public static Task<TResult> ContinueWhenAll<T1, T2, TResult>(this TaskFactory factory, Task<T1> first, Task<T2> second, Func<Task<T1>, Task<T2>, TResult> continuationFunction)
        {
            Guard.ArgumentIsNotNull(factory, nameof(factory));
            Guard.ArgumentIsNotNull(first, nameof(first));
            Guard.ArgumentIsNotNull(second, nameof(second));
            Guard.ArgumentIsNotNull(continuationFunction, nameof(continuationFunction));

            return factory.ContinueWhenAll(new Task[] { first, second }, _ => continuationFunction(first, second));
        }
    }
}
