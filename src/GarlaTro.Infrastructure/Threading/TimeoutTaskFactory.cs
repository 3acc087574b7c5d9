/*
 * Wraps a task so that it faults with TimeoutException if it has not finished within a fixed
 * timeout. Create races the task against a timeout task from the injected factory using
 * ContinueWhenAny. Whichever ends first fires the continuation, which returns the task's result if
 * it is finished and throws otherwise. A task that is already finished is returned as is.
 */
namespace GarlaTro.Infrastructure.Threading
{
    using BrariVan.Common;
    using BrariVan.Common.Extensions;

    using System;
    using System.Threading.Tasks;

    internal sealed class TimeoutTaskFactory : Contracts.ITimeoutTaskFactory
    {
        private readonly TimeSpan _timeout;
        private readonly IFactory< TimeSpan, Task > _timeoutTaskFactory;
        private readonly TaskFactory _taskFactory;

        public TimeoutTaskFactory( TimeSpan timeout, IFactory< TimeSpan, Task > timeoutTaskFactory, TaskFactory taskFactory )
        {
            Guard.ArgumentIsNotNull( taskFactory, "taskFactory" );
            Guard.ArgumentIsNotNull( timeoutTaskFactory, "timeoutTaskFactory" );

            _timeout = timeout;
            _timeoutTaskFactory = timeoutTaskFactory;
            _taskFactory = taskFactory;
        }

        public Task< T > Create< T >( Task< T > task )
        {
            Guard.ArgumentIsNotNull( task, "task" );

            if ( IsFinished( task ) )
            {
                return task;
            }

            var timeoutTask = _timeoutTaskFactory.Create( _timeout );
            var result = _taskFactory.ContinueWhenAny( new Task[] { task, timeoutTask }, completedTask =>
            {
                if ( IsFinished( task ) )
                {
                    // task.Result rethrows a fault or cancellation wrapped in AggregateException,
                    // so the wrapper faults the same way.
                    return task.Result;
                }

                throw new TimeoutException();
            } );

            return result;
        }

        private static bool IsFinished( Task task )
        {
            // IsCompleted is also true for faulted and canceled tasks.
            return task.IsCompleted || task.IsFaulted || task.IsCanceled;
        }
    }
}
