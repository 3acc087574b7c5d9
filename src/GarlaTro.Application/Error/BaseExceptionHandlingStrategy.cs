using System;
using System.Collections.Generic;
using GarlaTro.Contracts;

namespace GarlaTro.Application.Error
{
    /// <summary>
    ///     Class <see cref="BaseExceptionHandlingStrategy" /> is an base class for exception handling strategies.
    /// </summary>
    public abstract class BaseExceptionHandlingStrategy : IExceptionHandlingStrategy
    {
        /// <summary>
        ///     Method ProcessException processes given <paramref name="exception" /> based on concrete strategy implementation,
        ///     and returns whether it should be swallowed, or rethrown.
        /// </summary>
        /// <param name="exception">An exception which needs to be processed.</param>
        /// <returns>True if exception is swallowed, otherwise false.</returns>
        protected abstract bool ProcessException(Exception exception);

        /// <summary>
        ///     Method HandleError processes given <paramref name="error" />.
        /// </summary>
        /// <param name="error">The error <see cref="Exception" /> which needs to be handled.</param>
        /// <returns>True if exception is swallowed, otherwise false.</returns>
        public bool HandleError(Exception error)
        {
            // Aggregate exceptions are flattened so the concrete strategy only ever sees leaf
            // exceptions, never an AggregateException wrapper.
            var aggregateException = error as AggregateException;
            if (aggregateException == null)
            {
                return ProcessException(error);
            }

            // Starts true and is combined with a non-short-circuiting AND, so every leaf is still
            // processed after one returns false; the result is swallowed only if all leaves are.
            // An aggregate with no leaves therefore counts as handled.
            var hasBeenHandled = true;

            foreach (var innerException in GetExceptions(aggregateException))
            {
                hasBeenHandled &= ProcessException(innerException);
            }

            return hasBeenHandled;
        }

        /// <summary>
        ///     Method HandleOrRethrow processes given <paramref name="error" /> and determines whether it needs to be rethrown.
        /// </summary>
        /// <param name="error">The error <see cref="Exception" /> which needs to be handled.</param>
        public void HandleOrRethrow(Exception error)
        {
            // When not swallowed, the original object is rethrown, and for an aggregate that is
            // the whole aggregate rather than the leaf that failed.
            if (!HandleError(error))
            {
                // Throwing the caught instance again resets its stack trace to this point.
                throw error;
            }
        }

        /// <summary>
        ///     Method GetExceptions returns collection of exceptions from <paramref name="aggregateException" />.
        /// </summary>
        /// <param name="aggregateException">The aggregate exception.</param>
        /// <returns>The collection of exceptions.</returns>
        private static IEnumerable<Exception> GetExceptions(AggregateException aggregateException)
        {
            // A breadth-first walk: nested aggregates are expanded in place and only non-aggregate
            // exceptions are collected. For example, Aggregate(A, Aggregate(B, C)) yields A, B, C.
            var exceptions = new Queue<Exception>();
            exceptions.Enqueue(aggregateException);
            var exceptionCollection = new List<Exception>();

            while (exceptions.Count != 0)
            {
                var exception = exceptions.Dequeue();
                var inner = exception as AggregateException;

                if (inner != null)
                {
                    // Each aggregate's InnerExceptions are enqueued in order, so leaves come out
                    // in breadth-first order.
                    foreach (var inception in inner.InnerExceptions)
                    {
                        exceptions.Enqueue(inception);
                    }
                }
                else
                {
                    exceptionCollection.Add(exception);
                }
            }

            return exceptionCollection;
        }
    }
}
