/*
 * Converts tasks into Rx observables and splits a stream of batches at a task's completion. Each
 * ToObservable overload feeds an AsyncSubject. A task that has already completed is translated at
 * once on the calling thread; otherwise a continuation on the given scheduler does it. Subscribers
 * get one value and then completion, or an error for a canceled or faulted task. SplitByEvent uses
 * such an observable as the window boundary between batches before and after splitEvent completes.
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

namespace GarlaTro.Magneto.Ambassador
{
    internal static class ObservableExtensions
    {
        public static IObservable<TResult> ToObservable<TResult>(this Task<TResult> task, TaskScheduler scheduler)
        {
            // Defaults to ExecuteSynchronously for the completion continuation.
            return ToObservable(task, scheduler, TaskContinuationOptions.ExecuteSynchronously);
        }

        public static IObservable<Unit> ToObservable(this Task task, TaskScheduler scheduler)
        {
            return ToObservable(task, scheduler, TaskContinuationOptions.ExecuteSynchronously);
        }

        public static IObservable<TResult> ToObservable<TResult>(
            this Task<TResult> task,
            TaskScheduler scheduler,
            TaskContinuationOptions continuationOptions)
        {
            Guard.ArgumentIsNotNull(task, nameof(task));
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));

            // AsyncSubject keeps its final value and terminal notice, so subscribers arriving
            // after completion still receive them.
            var subject = new AsyncSubject<TResult>();

            if (task.IsCompleted)
            {
                // Result is read only in the RanToCompletion case, so it does not block or throw
                // here.
                ToObservableDone(task, subject, () => task.Result);
            }
            else
            {
                task.ContinueWith(t => ToObservableDone(t, subject, () => t.Result), CancellationToken.None, continuationOptions, scheduler);
            }

            return subject.AsObservable();
        }

        public static IObservable<Unit> ToObservable(
            this Task task,
            TaskScheduler scheduler,
            TaskContinuationOptions continuationOptions)
        {
            Guard.ArgumentIsNotNull(task, nameof(task));
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));

            var subject = new AsyncSubject<Unit>();

            if (task.IsCompleted)
            {
                ToObservableDone(task, subject, () => Unit.Default);
            }
            else
            {
                task.ContinueWith(t => ToObservableDone(t, subject, () => Unit.Default), CancellationToken.None, continuationOptions, scheduler);
            }

            return subject.AsObservable();
        }

        /// <summary>
        /// Callers pass only completed tasks, so one of these three statuses always applies.
        /// </summary>
        private static void ToObservableDone<TResult>(Task task, AsyncSubject<TResult> subject, Func<TResult> resultFactory)
        {
            switch (task.Status)
            {
                case TaskStatus.RanToCompletion:
                    subject.OnNext(resultFactory());
                    subject.OnCompleted();
                    break;

                case TaskStatus.Canceled:
                    // Cancellation surfaces as a TaskCanceledException that references the task.
                    subject.OnError(new TaskCanceledException(task));
                    break;

                case TaskStatus.Faulted:
                    // Only the first inner exception of the task's AggregateException is
                    // forwarded.
                    subject.OnError(task.Exception.InnerException);
                    break;
            }
        }

        public static IObservable<IEnumerable<T>> SplitByEvent<T>(this IObservable<IEnumerable<T>> observable, Task splitEvent, TaskScheduler taskScheduler)
        {
            const int SplitterVal = 2;

            // Emits once when splitEvent completes and then never completes, so Window gets one
            // boundary and the source ends the last window.
            IObservable<int> splitter = splitEvent
                .ToObservable(taskScheduler)
                .Select(_ => SplitterVal)
                .Concat(Observable.Never<int>());

            var produceLatch = new Latch();

            return observable
                .StartWith(Enumerable.Empty<T>())
                .Window(splitter)
                .Select(coll =>
                {
                    if (produceLatch.TryEnter())
                    {
                        // When TryEnter succeeds, the whole window is buffered and emitted as one
                        // flattened batch when the window closes. For example, batches {1,2} and
                        // {3} before splitEvent become a single {1,2,3}.
                        return coll
                            .ToArray()
                            .Select(c => c.SelectMany(x => x));
                    }
                    else
                    {
                        // Otherwise batches pass through as they arrive, and empty ones are
                        // dropped.
                        return coll.Where(x => x.Any());
                    }
                })
                .Merge();
        }
    }
}
