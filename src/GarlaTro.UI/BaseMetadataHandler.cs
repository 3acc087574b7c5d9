/*
 * Runs an async handler for each metadata item pushed by an observable and, once the stream ends,
 * calls HandleCompleted after the handling tasks recorded so far have finished. ProcessMetadata
 * adds each handler's fault-guarded task to _registrationTasks while _completeLatch is open.
 * ProcessCompleted copies that list under the same lock, drops the list and schedules
 * HandleCompleted on the task factory. Subclasses must call Subscribe to start the flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.UI
{
    public abstract class BaseMetadataHandler<T> where T : BaseMetadata
    {
        private readonly IObservable<BaseMetadata> _metadataObservable;
        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
        private readonly TaskFactory _taskFactory;

        private readonly Latch _completeLatch = new Latch();
        /// <summary>
        /// Starts with one task that has already finished, so the snapshot taken in
        /// ProcessCompleted has at least one entry; it is set to null once that snapshot is taken.
        /// </summary>
        private List<Task> _registrationTasks = new List<Task> { ThreadingExtensions.TrueTask };

        protected BaseMetadataHandler( IObservable<BaseMetadata> metadataObservable,
                                       IExceptionHandlingStrategy exceptionHandlingStrategy,
                                       TaskFactory taskFactory )
        {
            Guard.ArgumentIsNotNull( metadataObservable, "metadataObservable" );
            Guard.ArgumentIsNotNull( taskFactory, "taskFactory" );
            Guard.ArgumentIsNotNull( exceptionHandlingStrategy, "exceptionHandlingStrategy" );

            _metadataObservable = metadataObservable;
            _exceptionHandlingStrategy = exceptionHandlingStrategy;
            _taskFactory = taskFactory;
        }

        /// <summary>
        /// OnError and OnCompleted both go to ProcessCompleted, so a failing stream still leads to
        /// HandleCompleted, and the error itself is not passed on.
        /// </summary>
        protected IDisposable Subscribe() =>
            _metadataObservable.Subscribe( metadata => ProcessMetadata( (T)metadata ), ex => ProcessCompleted(), ProcessCompleted );

        private void ProcessMetadata( T metadata )
        {
            var handleTask = HandleMetadata( metadata )
                            .ContinueWhenFaulted( t => _exceptionHandlingStrategy.HandleOrRethrow( t.Exception ), _taskFactory );

            if (_completeLatch.IsOpen)
            {
                lock (_completeLatch)
                {
                    // Checked again inside the lock that ProcessCompleted holds while it copies
                    // and clears the list, so an add cannot interleave with the snapshot.
                    if (_completeLatch.IsOpen)
                        _registrationTasks.Add( handleTask );
                }
            }
        }

        private void ProcessCompleted()
        {
            if (_completeLatch.TryEnter())
            {
                Task[] tasksArray;
                lock (_completeLatch)
                {
                    tasksArray = _registrationTasks.ToArray();
                    _registrationTasks = null;
                }

                if (tasksArray.Length == 0)
                {
                    _taskFactory.StartNew( HandleCompleted );
                    return;
                }

                _taskFactory.ContinueWhenAll( tasksArray, tasks => HandleCompleted() );
            }
        }

        protected abstract Task HandleMetadata( T metadata );

        protected abstract void HandleCompleted();
    }
}
