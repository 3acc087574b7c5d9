/*
 * Converts tasks into Rx observables on a chosen scheduler, and uses that to split a stream of
 * batches at the moment a task finishes. The ToObservable overloads feed a task's outcome into an
 * AsyncSubject. They do this at once when the task has already completed, or else from a
 * continuation on the scheduler. SplitByEvent turns the split task into a window boundary and
 * gathers one window's batches into a single flattened batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Threading;

namespace GarlaTro.UI
{
    static class ObservableExtensions
    {
        public static IObservable<IEnumerable<T>> SplitByEvent<T>( this IObservable<IEnumerable<T>> observable,
                                                                   Task splitEvent,
                                                                   TaskScheduler taskScheduler )
        {
            // Emits once when splitEvent completes and never again, so Window closes the first
            // window at that moment and the next one stays open until the source ends; Window
            // ignores the emitted number.
            var switchFactory = Observable.Concat( splitEvent.ToObservable( taskScheduler ).Select( _ => 2 ),
                                                   Observable.Never<int>() );

            var produceLatch = new Latch();
            return
                observable.StartWith( Enumerable.Empty<T>() )
                          .Window( switchFactory )
                          .Select( coll =>
                          {
                              // The window for which produceLatch.TryEnter() succeeds is buffered
                              // whole and released as one flattened batch when it closes; other
                              // windows pass their batches through and drop empty ones. With
                              // TryEnter succeeding on the first window, source batches [a] and
                              // [b] before the split and [c] after it yield [a, b] at the split,
                              // then [c].
                              if (!produceLatch.TryEnter())
                                  return coll.Where( x => x.Any() );

                              return coll.ToArray().Select( c => c.SelectMany( x => x ) );
                          } )
                          .Merge();
        }

        public static IObservable<TResult> ToObservable<TResult>( this Task<TResult> task, TaskScheduler scheduler )
        {
            return task.ToObservable( scheduler, TaskContinuationOptions.ExecuteSynchronously );
        }

        public static IObservable<Unit> ToObservable( this Task task, TaskScheduler scheduler )
        {
            return task.ToObservable( scheduler, TaskContinuationOptions.ExecuteSynchronously );
        }

        public static IObservable<TResult> ToObservable<TResult>( this Task<TResult> task, TaskScheduler scheduler, TaskContinuationOptions continuationOptions )
        {
            Guard.ArgumentIsNotNull( task, "task" );
            Guard.ArgumentIsNotNull( scheduler, "scheduler" );

            var subject = new AsyncSubject<TResult>();
            // A task that has already finished is reported synchronously on the calling thread,
            // without using the scheduler; AsyncSubject keeps the outcome for subscribers that
            // arrive later.
            if (task.IsCompleted)
                ToObservableDone( task, subject, () => task.Result );
            else
            {
                task.ContinueWith( t => ToObservableDone( t, subject, () => task.Result ),
                                   CancellationToken.None,
                                   continuationOptions,
                                   scheduler );
            }

            return subject.AsObservable();
        }

        public static IObservable<Unit> ToObservable( this Task task, TaskScheduler scheduler, TaskContinuationOptions continuationOptions )
        {
            Guard.ArgumentIsNotNull( task, "task" );
            Guard.ArgumentIsNotNull( scheduler, "scheduler" );

            var subject = new AsyncSubject<Unit>();
            if (task.IsCompleted)
                ToObservableDone( task, subject, () => Unit.Default );
            else
            {
                task.ContinueWith( t => ToObservableDone( t, subject, () => Unit.Default ),
                                   CancellationToken.None,
                                   continuationOptions,
                                   scheduler );
            }

            return subject.AsObservable();
        }

        private static void ToObservableDone<TResult>( Task task, AsyncSubject<TResult> subject, Func<TResult> resultFactory )
        {
            switch (task.Status)
            {
                case TaskStatus.RanToCompletion:
                    subject.OnNext( resultFactory() );
                    subject.OnCompleted();
                    break;
                case TaskStatus.Canceled:
                    subject.OnError( new TaskCanceledException( task ) );
                    break;
                case TaskStatus.Faulted:
                    // Only the first inner exception of the task's AggregateException reaches the
                    // subscriber.
                    subject.OnError( task.Exception.InnerException );
                    break;
            }
        }
    }
}
