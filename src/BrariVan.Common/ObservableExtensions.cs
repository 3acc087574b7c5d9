/*
 * Extension operators for Rx observables: a replay that starts at once, subscriptions that run
 * plain actions, event redirection, per-item tracking of observable collections, batching by time
 * or by a condition, three ways of moving notifications onto a scheduler (blocking, coalescing and
 * queued), conversions from functions and tasks, auto-connect, and subscribe hooks. No static
 * mutable state is kept. Each operator holds its state in closures or small helper objects made
 * per call or per subscription. The private helpers ThrottledDispatch, SyncDispatch and
 * CreateBufferWithTimeOrConditionSubscription are reached only through the public operators.
 */
using BrariVan.Common.Commands;
using JetBrains.Annotations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
#pragma warning disable 0169
#pragma warning disable CS1591
#pragma warning disable 0067
namespace BrariVan.Common {

    using System.Collections;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reactive.Linq;

    public static class ObservableExtensions {
        /// <summary>
        /// Connect runs here, so the source is subscribed as soon as this is called. Every value it
        /// emits from then on is buffered and replayed in full to each later subscriber before live
        /// values.
        /// </summary>
        public static IObservable<T> CachingReplay<T>(this IObservable<T> source) {
            source.ArgumentIsNotNull("source");
            var replayable = source.Replay(Scheduler.Immediate);
            replayable.Connect();
            return replayable;
        }

        /// <summary>
        /// Each source element is ignored. For every OnNext the actions run in array order on the
        /// thread that delivers the element.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, params Action[] actions) {
            actions.ArgumentIsNotNull("actions");
            // The array is copied so that changing the caller's array after subscribing does not
            // change which actions run.
            Action[] copied = new Action[actions.Length];
            for (int i = 0; i < actions.Length; i++) {
                actions[i].IsNotNull();
                copied[i] = actions[i];
            }
            return source.Subscribe(e => {
                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (Action action in copied)
                    action();
            });
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, [NotNull] IDispatcherFacade dispatcher, params Action[] actions) {
            dispatcher.ArgumentIsNotNull("dispatcher");
            // Notifications are moved onto the dispatcher's scheduler first, so the actions run
            // there rather than on the source's thread.
            return source.ObserveOn(dispatcher.AsScheduler()).Subscribe(actions);
        }

        /// <summary>
        /// Wraps the source so callbacks run around each Subscribe and each disposal; either
        /// callback may be null.
        /// </summary>
        public static IObservable<T> Hook<T>(this IObservable<T> source, Action<IObserver<T>> onSubscribe = null, Action<IObserver<T>> onUnsubscribe = null) {
            return new SubscribeInterceptor<T>(source, onSubscribe, onUnsubscribe);
        }

        /// <summary>
        /// eventGetter is called again for every event, so the handler delegate current at that
        /// moment is raised, with sender in place of the original sender. Disposing the result
        /// stops the forwarding.
        /// </summary>
        public static IDisposable RedirectEvent<TEventArgs>(this IObservable<EventPattern<TEventArgs>> eventSource, Func<EventHandler<TEventArgs>> eventGetter, [NotNull] object sender) where TEventArgs : EventArgs {
            eventSource.ArgumentIsNotNull("eventSource");
            eventGetter.ArgumentIsNotNull("eventGetter");
            sender.ArgumentIsNotNull("sender");
            return eventSource
                .Subscribe(e => eventGetter().Raise(sender, e.EventArgs));
        }

        public static IDisposable RedirectEvent<TEventArgs>(Action<EventHandler<TEventArgs>> addHandler, Action<EventHandler<TEventArgs>> removeHandler, Func<EventHandler<TEventArgs>> eventGetter, [NotNull] object sender) where TEventArgs : EventArgs {
            addHandler.ArgumentIsNotNull("addHandler");
            removeHandler.ArgumentIsNotNull("removeHandler");
            eventGetter.ArgumentIsNotNull("eventGetter");
            sender.ArgumentIsNotNull("sender");
            // FromEventPattern attaches through addHandler when subscribed and detaches through
            // removeHandler when the returned subscription is disposed.
            return Observable.FromEventPattern(addHandler, removeHandler)
                .RedirectEvent(eventGetter, sender);
        }

        public static IObservable<ObservableCollectionExtensions.ChangeEventArgs<T, T>> ObserveElements<T>(this ObservableCollection<T> collection, Func<T, IObservable<T>> observableFactory) where T : class {
            // Same as ObserveElementsOfType, with the collection's own element type as both T and
            // TType.
            return ObserveElementsOfType<T, T, ObservableCollection<T>>(collection, observableFactory);
        }

        public static IObservable<ObservableCollectionExtensions.ChangeEventArgs<TType, TType>> ObserveElementsOfType<T, TType, TCollection>(this TCollection collection, Func<TType, IObservable<TType>> observableFactory) where TType : class, T where TCollection : INotifyCollectionChanged, IEnumerable<T> {
            collection.ArgumentIsNotNull("collection");
            observableFactory.ArgumentIsNotNull("observableFactory");
            // Each subscriber gets its own CollectionChangesSubscription, whose Dispose ends that
            // subscriber's tracking of the collection and of every item.
            return Observable.Create<ObservableCollectionExtensions.ChangeEventArgs<TType, TType>>(observer => new CollectionChangesSubscription<T, TType, TCollection>(observer, collection, observableFactory));
        }

        /// <summary>
        /// Emits lists of items gathered during timeSpan after the first item of each batch.
        /// Example: with a 100 ms span, items at 0, 30 and 90 ms are published together at about
        /// 100 ms, and an item at 150 ms starts a new batch. Error and completion are delayed by
        /// timeSpan, so they normally arrive after the pending batch. Each subscriber of the
        /// returned observable gets its own buffer and lock.
        /// </summary>
        public static IObservable<IList<TSource>> ChunkByTime<TSource>(this IObservable<TSource> source, TimeSpan timeSpan, IScheduler scheduler) {
            source.ArgumentIsNotNull("source");
            scheduler.ArgumentIsNotNull("scheduler");

            return Observable.Defer(() => {
            // A one-slot array acts as a mutable cell shared by the lambdas below; null means no
            // batch is open.
            var currentCollection = new List<TSource>[1];
            var collectionSyncRoot = new object();
            Action<Exception, IObserver<IList<TSource>>, bool[]> onError = (error, observer, disposed) => {
                lock (collectionSyncRoot) {
                    if (disposed[0])
                        return;
                }
                scheduler.Schedule(timeSpan, () => observer.OnError(error));
            };
            Action<IObserver<IList<TSource>>, bool[]> onCompleted = (observer, disposed) => {
                lock (collectionSyncRoot) {
                    if (disposed[0])
                        return;
                }
                scheduler.Schedule(timeSpan, observer.OnCompleted);
            };
            // The slot is emptied before publishing, so the next item opens a new batch and
            // schedules its own timer. If the subscription was disposed meanwhile, the taken batch
            // is dropped instead of published.
            Action<IObserver<IList<TSource>>, bool[]> onTimer = (observer, disposed) => {
                List<TSource> toPublish;
                lock (collectionSyncRoot) {
                    // Publish and create new collection
                    toPublish = currentCollection[0];
                    currentCollection[0] = null;
                }
                lock (collectionSyncRoot) {
                    if (disposed[0])
                        return;
                }
                observer.OnNext(toPublish);
            };
            // Only the item that opens a batch schedules a timer; later items of the same batch
            // just join the list. The scheduling call runs outside the lock.
            Action<TSource, IObserver<IList<TSource>>, bool[]> onNext = (i, observer, disposed) => {
                bool scheduleTimeout = false;
                lock (collectionSyncRoot) {
                    if (currentCollection[0] == null) {
                        // New collection, schedule timer
                        currentCollection[0] = new List<TSource>();
                        scheduleTimeout = true;
                    }
                    // Add item to collection
                    currentCollection[0].Add(i);
                }
                if (!scheduleTimeout)
                    return;
                scheduler.Schedule(timeSpan, () => onTimer(observer, disposed));
            };
            return Observable.Create<IList<TSource>>(observer => {
                // Per-subscription flag, kept in an array so the closures can set and read it. The
                // timer and terminal lambdas read it under the shared lock before calling the
                // observer.
                bool[] disposed = { false };
                IDisposable disp = source.Subscribe(
                    i => onNext(i, observer, disposed),
                    e => onError(e, observer, disposed),
                    () => onCompleted(observer, disposed));
                // Disposal sets the flag before ending the source subscription. Timers already
                // scheduled still fire, but they find the flag set and publish nothing.
                return Disposable.Create(() => {
                    lock (collectionSyncRoot) {
                        disposed[0] = true;
                    }
                    disp.Dispose();
                });
            });
            });
        }

        public static IObservable<IList<TSource>> ChunkByTimeOrCondition<TSource>(this IObservable<TSource> source, TimeSpan timeSpan, Func<TSource, bool> condition, IScheduler scheduler) {
            source.ArgumentIsNotNull("source");
            scheduler.ArgumentIsNotNull("scheduler");
            // Each subscriber gets its own buffer, lock and timer from
            // CreateBufferWithTimeOrConditionSubscription.
            return Observable.Create<IList<TSource>>(observer => {
                return CreateBufferWithTimeOrConditionSubscription(source,
                   observer, timeSpan, scheduler, condition);
            });
        }
        /// <summary>
        /// Forwards Subscribe to the Subscribing event, which must have a handler attached first,
        /// and returns that handler's subscription.
        /// </summary>
        class ManagedSubject<TSource> : ISubject<TSource> {
            /// <summary>
            /// Holds the observer from the most recent Subscribe. OnNext, OnError and OnCompleted
            /// called on the subject itself go only to it, and they have no observer before the
            /// first Subscribe.
            /// </summary>
            IObserver<TSource> _observer;
            public event Func<IObserver<TSource>, IDisposable> Subscribing;
            public IDisposable Subscribe(IObserver<TSource> observer) {
                observer.ArgumentIsNotNull("observer");
                Subscribing.IsNotNull();
                _observer = observer;
                return Subscribing(observer);
            }
            public void OnNext(TSource value) {
                _observer.OnNext(value);
            }
            public void OnError(Exception error) {
                _observer.OnError(error);
            }
            public void OnCompleted() {
                _observer.OnCompleted();
            }
        }
        /// <summary>
        /// Every notification is marshalled synchronously onto the scheduler, so the source's
        /// thread waits until the downstream observer has handled it. Each Subscribe makes its own
        /// source subscription, which forwards only to the observer passed to that Subscribe.
        /// </summary>
        public static IObservable<TSource> SyncObserveOn<TSource>(this IObservable<TSource> source, IScheduler scheduler) {
            source.ArgumentIsNotNull("source");
            scheduler.ArgumentIsNotNull("scheduler");
            // One subject serves every subscriber of the returned observable. Each Subscribe runs
            // the handler below with that subscriber's observer.
            var subject = new ManagedSubject<TSource>();
            subject.Subscribing += src => {
                // Each notification blocks in SyncDispatch until the observer has handled it on
                // the scheduler.
                return source.Subscribe(
                    i => SyncDispatch(scheduler, () => src.OnNext(i)),
                    j => SyncDispatch(scheduler, () => src.OnError(j)),
                    () => SyncDispatch(scheduler, () => src.OnCompleted()));
            };
            return subject;
        }

        /// <summary>
        /// Delivers on scheduler through a per-subscriber command list that at most one loop drains
        /// at a time, so notifications do not each cost a scheduled item.
        /// </summary>
        public static IObservable<TSource> ThrottledObserveOn<TSource>(this IObservable<TSource> source, IScheduler scheduler) {
            source.ArgumentIsNotNull("source");
            scheduler.ArgumentIsNotNull("scheduler");
            return Observable.Create<TSource>(src => {
                bool[] disposed = { false };
                // New commands are added at the head and the drain loop takes from the tail, so
                // notifications are delivered oldest first.
                LinkedList<IRunnable> commands = new LinkedList<IRunnable>();
                // Starts signalled, so the first notification can start a drain loop. WaitOne(0)
                // then resets it until the loop finds the list empty.
                AutoResetEvent idle = new AutoResetEvent(true);
                IDisposable subscription = source.Subscribe(
                    i => ThrottledDispatch(disposed, idle, commands, scheduler, RunnableExtensions.WithKey(new Procedure<TSource>(src.OnNext, i), 0)),
                    e => ThrottledDispatch(disposed, idle, commands, scheduler, RunnableExtensions.WithKey(new Procedure<Exception>(src.OnError, e), 1)),
                    () => ThrottledDispatch(disposed, idle, commands, scheduler, RunnableExtensions.WithKey(new Procedure(src.OnCompleted), 2)));
                // The flag is set first, then the source subscription is disposed, then the wait
                // handle. A running drain loop stops after its current command and no longer sets
                // the handle.
                return Disposable.Create(() => {
                    using (idle) {
                        using (subscription) {
                            disposed[0] = true;
                        }
                    }
                });
            });
        }
        private static void ThrottledDispatch(IList<bool> disposed, EventWaitHandle idle, LinkedList<IRunnable> commands, IScheduler scheduler, IRunnable runnable) {
            lock (commands) {
                // The head holds the newest command. If it equals the incoming one, the tail entry
                // is removed before the new one is added, so the list length stays the same;
                // otherwise the list grows by one.
                LinkedListNode<IRunnable> lastCommand = commands.First;
                if (lastCommand != null && lastCommand.Value.Equals(runnable)) {
                    commands.RemoveLast();
                    commands.AddFirst(runnable);
                } else
                    commands.AddFirst(runnable);
            }
            // After disposal, commands are still queued, but no new drain loop is started.
            if (disposed[0])
                return;
            // WaitOne(0) does not block. It succeeds only while the handle is signalled and,
            // because this is an AutoResetEvent, resets it, so only one caller schedules the loop.
            if (!idle.WaitOne(0))
                return;
            // The drain loop sets idle again only when it finds the queue empty, under the same
            // lock as the enqueue, so a producer arriving later schedules the next loop and at
            // most one loop is active.
            scheduler.Schedule(new Action(() => {
                IRunnable r = null;
                do {
                    try {
                        lock (commands) {
                            LinkedListNode<IRunnable> lastCommand = commands.Last;
                            if (lastCommand == null) {
                                r = null;
                                if (!disposed[0])
                                    idle.Set();
                                break;
                            }
                            r = lastCommand.Value;
                            commands.RemoveLast();
                        }
                    }
                    finally {
                        // The command runs in the finally block, after the lock is released, so
                        // producers can keep queueing while it runs. An exception from Run ends
                        // the loop.
                        if (r != null)
                            r.Run();
                    }
                } while (!disposed[0]);
            }));
        }
        /// <summary>
        /// Blocks the calling thread until action has run on the scheduler, whether it returned or
        /// threw; the exception itself surfaces on the scheduler, not here. If the scheduler queues
        /// the work for the very thread that waits here, the wait does not end.
        /// </summary>
        private static void SyncDispatch(IScheduler scheduler, Action action) {
            var cmp = new ManualResetEvent(false);
            try {
                // The scheduled item is disposed only after the wait, when the work has already
                // run.
                using (SyncDispatchInternal(scheduler, action, cmp)) {
                    cmp.WaitOne();
                }
            }
            finally {
                cmp.Close();
            }
        }

        private static IDisposable SyncDispatchInternal(IScheduler scheduler, Action action, EventWaitHandle finish) {
            // The event is set in finally, so a throwing action still releases the waiting thread.
            return scheduler.Schedule(() => {
                try {
                    action();
                }
                finally {
                    //Marks the end of execution.
                    finish.Set();
                }
            });
        }

        public static IObservable<TSource> ObserveOnFast<TSource>(this IObservable<TSource> source, IScheduler scheduler) {
            // Each subscriber's observer is wrapped in a FastObserveOnObserver, and the result of
            // subscribing the source with it is what the subscriber disposes.
            return Observable.Create<TSource>(obs => source.Subscribe(new FastObserveOnObserver<TSource>(scheduler, obs)));
        }

        /// <summary>
        /// Queues every notification and lets one scheduled ProcessQueue run drain the queue in
        /// order on the scheduler, so a burst costs one scheduled item. Example: OnNext(1) makes
        /// this observer the owner and schedules a drain. OnNext(2), arriving before the drain
        /// ends, only enqueues. The drain delivers 1 then 2 and clears the owner flag once the
        /// queue is empty.
        /// </summary>
        internal class FastObserveOnObserver<T> : IObserver<T>, IDisposable {
            /// <summary>
            /// Holds the currently scheduled drain. Assigning a new one disposes the previous one,
            /// and Dispose cancels the current one.
            /// </summary>
            private readonly SerialDisposable _disposable;

            private readonly IObserver<T> _observer;

            private readonly Queue<Action> _queue;

            private readonly IScheduler _scheduler;

            /// <summary>
            /// Set when a queued action throws; the queue is then cleared and no further drain is
            /// scheduled.
            /// </summary>
            private bool _hasFaulted;

            /// <summary>
            /// True while a drain is scheduled or running; guarded by the queue lock.
            /// </summary>
            private bool _isAcquired;

            /// <summary>
            /// 0 until the first OnCompleted, OnError or Dispose; an int so that
            /// Interlocked.Exchange can claim it.
            /// </summary>
            private int _isStopped;

            public FastObserveOnObserver(IScheduler scheduler, IObserver<T> observer) {
                scheduler.ArgumentIsNotNull("scheduler");
                observer.ArgumentIsNotNull("observer");
                _queue = new Queue<Action>();
                _disposable = new SerialDisposable();
                _scheduler = scheduler;
                _observer = observer;
                _isStopped = 0;
            }

            public void OnCompleted() {
                // Exchange lets only the first terminal call through, so at most one terminal
                // notification is queued.
                if (Interlocked.Exchange(ref _isStopped, 1) != 0) {
                    return;
                }
                lock (_queue) {
                    var action = new Action(() => _observer.OnCompleted());
                    _queue.Enqueue(action);
                }
                EnsureActive();
            }

            public void OnError(Exception exception) {
                exception.ArgumentIsNotNull("exception");
                if (Interlocked.Exchange(ref _isStopped, 1) != 0) {
                    return;
                }
                lock (_queue) {
                    var action = new Action(() => _observer.OnError(exception));
                    _queue.Enqueue(action);
                }
                EnsureActive();
            }

            public void OnNext(T value) {
                // After a terminal call or Dispose, values are dropped without queueing.
                if (_isStopped != 0) {
                    return;
                }
                lock (_queue) {
                    var action = new Action(() => _observer.OnNext(value));
                    _queue.Enqueue(action);
                }
                EnsureActive();
            }

            public void Dispose() {
                _isStopped = 1;
                _disposable.Dispose();
            }

            private void EnsureActive() {
                var isOwner = false;
                lock (_queue) {
                    if (!_hasFaulted && _queue.Count > 0) {
                        // Only the call that flips the flag from false to true schedules the
                        // drain; the others rely on the running drain to reach their item.
                        isOwner = !_isAcquired;
                        _isAcquired = true;
                    }
                }
                if (isOwner) {
                    _disposable.Disposable = _scheduler.Schedule(ProcessQueue);
                }
            }

            private void ProcessQueue() {
                while (true) {
                    Action work = null;
                    lock (_queue) {
                        if (_queue.Count > 0) {
                            work = _queue.Dequeue();
                        } else {
                            // Cleared under the lock while the queue is empty, so an item enqueued
                            // afterwards makes its producer the new owner.
                            _isAcquired = false;
                            break;
                        }
                    }
                    try {
                        work();
                    } catch {
                        // The remaining queued actions are discarded and _hasFaulted blocks new
                        // drains. The exception then propagates out of the scheduled work.
                        lock (_queue) {
                            _queue.Clear();
                            _hasFaulted = true;
                        }
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// ToAsync with the immediate scheduler, invoked at once, runs action on the calling thread
        /// during this call rather than at subscription.
        /// </summary>
        public static IObservable<TSource> ToObservable<TSource>(this Func<TSource> action) {
            return Observable.ToAsync(action, Scheduler.Immediate)();
        }
        /// <summary>
        /// func runs again for each subscriber, synchronously inside Subscribe, and is followed by
        /// one value and completion.
        /// </summary>
        public static IObservable<TSource> Return<TSource>(this Func<TSource> func) {
            return Observable.Create<TSource>(obs => {
                obs.OnNext(func());
                obs.OnCompleted();
                return Disposable.Empty;
            });
        }
        public static IObservable<TResult> ToObservable<TResult>(this Task<TResult> task, TaskScheduler scheduler) {
            return ToObservable(task, scheduler, TaskContinuationOptions.ExecuteSynchronously);
        }
        public static IObservable<TResult> ToObservable<TResult>(this Task<TResult> task, TaskScheduler scheduler, TaskContinuationOptions continuationOptions) {
            task.ArgumentIsNotNull("task");
            scheduler.ArgumentIsNotNull("scheduler");
            // The AsyncSubject keeps the outcome, so subscribers arriving after the task finished
            // still get its result or error.
            var subj = new AsyncSubject<TResult>();
            // An already finished task is reported synchronously here; otherwise a continuation on
            // scheduler reports it later.
            if (task.IsCompleted)
                ToObservableDone(task, subj);
            else
                ToObservableSlow(task, subj, scheduler, continuationOptions);
            return subj.AsObservable();
        }

        private static void ToObservableSlow<TResult>(Task<TResult> task, AsyncSubject<TResult> subject, TaskScheduler scheduler, TaskContinuationOptions continuationOptions) {
            // No token can cancel the continuation; which final states run it depends on
            // continuationOptions.
            task.ContinueWith(t => ToObservableDone(t, subject), CancellationToken.None, continuationOptions, scheduler);
        }

        private static void ToObservableDone<TResult>(Task<TResult> task, AsyncSubject<TResult> subject) {
            switch (task.Status) {
                case TaskStatus.RanToCompletion:
                    subject.OnNext(task.Result);
                    subject.OnCompleted();
                    break;
                case TaskStatus.Canceled:
                    // Cancellation becomes a TaskCanceledException that refers to the task.
                    subject.OnError(new TaskCanceledException(task));
                    break;
                case TaskStatus.Faulted:
                    // Only the first inner exception of the task's AggregateException is passed
                    // on.
                    subject.OnError(task.Exception.InnerException);
                    break;
                // Statuses that are not final publish nothing.
                default:
                    return;
            }
        }



        /// <summary>
        /// Connects the shared source on the first subscription only, after that subscriber is
        /// attached, so it sees values from the start of the connection.
        /// </summary>
        public static IObservable<T> AutoConnect<T>(this IConnectableObservable<T> connectable, SingleAssignmentDisposable futureSubscription) {
            futureSubscription.ArgumentIsNotNull("futureSubscription");
            // Shared by all subscribers of the returned observable; the compare-exchange flips it
            // once.
            int connected = 0;
            return Observable.Create<T>(observer => {
                IDisposable subscription = connectable.Subscribe(observer);

                // If futureSubscription was disposed before the first subscriber, the flag is
                // still taken and no connection is ever made. Otherwise the connection goes into
                // futureSubscription, so disposing that disconnects the source for all
                // subscribers.
                if (Interlocked.CompareExchange(ref connected, 1, 0) == 0 && !futureSubscription.IsDisposed)
                    futureSubscription.Disposable = connectable.Connect();

                return subscription;
            });
        }

        /// <summary>
        /// Reports Add for each item present at subscribe time or added later, Replace whenever
        /// that item's own observable emits, and Remove when it leaves the collection or the
        /// collection is Reset. Items are keyed by equality in a dictionary, so duplicates share
        /// one entry: the later subscription replaces the earlier one, which is disposed.
        /// </summary>
        class CollectionChangesSubscription<T, TType, TCollection> : IDisposable where TCollection : INotifyCollectionChanged, IEnumerable<T> {
            private readonly IObserver<ObservableCollectionExtensions.ChangeEventArgs<TType, TType>> _observer;
            private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
            /// <summary>
            /// One entry per distinct item by equality, mapped to the subscription on that item's
            /// own observable.
            /// </summary>
            private readonly ConcurrentDictionary<TType, IDisposable> _subscriptions = new ConcurrentDictionary<TType, IDisposable>();
            private bool _disposed;

            public CollectionChangesSubscription(IObserver<ObservableCollectionExtensions.ChangeEventArgs<TType, TType>> observer, TCollection collection, Func<TType, IObservable<TType>> observableFactory) {
                observer.ArgumentIsNotNull("observer");
                collection.ArgumentIsNotNull("collection");
                observableFactory.ArgumentIsNotNull("observableFactory");

                _observer = observer;

                // Publish shares one CollectionChanged handler among the three pipelines below;
                // the handler is attached when Connect runs.
                var sharedCollection = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(h => collection.CollectionChanged += h, h => collection.CollectionChanged -= h)
                    .Select(e => e.EventArgs)
                    .Publish();

                // Items present now are merged with items added later, and OfType drops elements
                // that are not TType. Each item's observable is subscribed here, before
                // OnSubscribe reports Add, so an observable that emits at once produces Replace
                // before Add.
                var addChanges = sharedCollection
                    .Where(e => e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
                    .SelectMany(e => e.NewItems.OfType<TType>())
                    .Merge(collection.OfType<TType>().ToObservable())
                    .Select(addedItem => new { addedItem, changeArg = CreateChangedItem(addedItem, NotifyCollectionChangedAction.Replace) })
                    .Select(a => new { a, subscription = observableFactory(a.addedItem).Subscribe(i => observer.OnNext(a.changeArg)) })
                    .Select(i => new Tuple<TType, IDisposable>(i.a.addedItem, i.subscription));

                var removeChanges = sharedCollection
                    .Where(e => e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
                    .SelectMany(e => e.OldItems.OfType<TType>());

                // On Reset every tracked key is removed, read from the dictionary at that moment
                // rather than from the event.
                var resetChanges = sharedCollection
                    .Where(change => change.Action == NotifyCollectionChangedAction.Reset)
                    .SelectMany(change => _subscriptions.Keys, (change, item) => item);

                var subscriptionCancellations = removeChanges.Merge(resetChanges)
                    .Select(removedItem => removedItem);

                // Disposing the composite detaches the collection handler and ends both pipelines.
                _compositeDisposable.Add(sharedCollection.Connect());
                _compositeDisposable.Add(addChanges.Subscribe(i => OnSubscribe(i.Item1, i.Item2)));
                _compositeDisposable.Add(subscriptionCancellations.Subscribe(OnUnsubscribe));
            }

            /// <summary>
            /// The collection pipelines are disposed before the item subscriptions. The values are
            /// copied before the dictionary is cleared. _disposed is set in finally, so a second
            /// call does nothing even if the first threw.
            /// </summary>
            public void Dispose() {
                if (_disposed)
                    return;
                try {
                    _compositeDisposable.Dispose();
                    List<IDisposable> list = _subscriptions.Values.ToList();
                    _subscriptions.Clear();
                    foreach (IDisposable d in list)
                        d.Dispose();
                } finally {
                    _disposed = true;
                }
            }

            /// <summary>
            /// A duplicate or re-added item disposes its earlier subscription, keeps the new one
            /// and reports Add again.
            /// </summary>
            private void OnSubscribe(TType item, IDisposable subscription) {
                IDisposable previous;
                if (_subscriptions.TryGetValue(item, out previous))
                    previous.Dispose();
                _subscriptions[item] = subscription;
                _observer.OnNext(CreateChangedItem(item, NotifyCollectionChangedAction.Add));
            }

            /// <summary>
            /// Items that are not tracked, such as ones filtered out by type or already removed,
            /// are ignored. Because equal items share one key, removing one of two equal items ends
            /// tracking and reports Remove for that key.
            /// </summary>
            private void OnUnsubscribe(TType item) {
                IDisposable subscription;
                if (!_subscriptions.TryRemove(item, out subscription))
                    return;
                subscription.Dispose();
                _observer.OnNext(CreateChangedItem(item, NotifyCollectionChangedAction.Remove));
            }

            /// <summary>
            /// The item fills both item positions, and the numeric and trailing arguments are
            /// constant.
            /// </summary>
            private ObservableCollectionExtensions.ChangeEventArgs<TType, TType> CreateChangedItem(TType addedItem, NotifyCollectionChangedAction actionType) {
                return new ObservableCollectionExtensions.ChangeEventArgs<TType, TType>(actionType, addedItem, addedItem, 0, 0, default(TType));
            }
        }
        /// <summary>
        /// Works like ChunkByTime, but an item that satisfies condition closes its batch at once.
        /// Example with condition x &lt; 0: items 1 and 2 open a batch, then -1 publishes [1, 2,
        /// -1] without waiting for the timer, while a lone -1 publishes [-1]. Completion flushes
        /// the open batch after timeSpan, then completes.
        /// </summary>
        private static IDisposable CreateBufferWithTimeOrConditionSubscription<TSource>(
            IObservable<TSource> source, IObserver<IList<TSource>> observer, TimeSpan timeSpan,
            IScheduler scheduler, Func<TSource, bool> condition) {
            var currentCollection = new List<TSource>[1];
            var collectionSyncRoot = new object();
            // Holds the latest batch timer. It is locked because it is assigned from the source
            // thread and checked from the timer.
            var timerDisposable = new MultipleAssignmentDisposable();
            // An error is only delayed by timeSpan; the open batch is not flushed before it.
            var onError = new Action<Exception>(error => scheduler.Schedule(timeSpan, () => observer.OnError(error)));
            
            var onCompleted = new Action(() => {
                List<TSource> publishedCollection;
                lock (collectionSyncRoot) {
                    lock (timerDisposable) {
                        // Disposing the timer holder makes any pending onTimer return, so the open
                        // batch is published only by the completion path below.
                        timerDisposable.Dispose();
                    }
                    publishedCollection = currentCollection[0];
                    currentCollection[0] = null;
                }
                scheduler.Schedule(timeSpan, () => {
                    if (publishedCollection != null)
                        observer.OnNext(publishedCollection);
                    observer.OnCompleted();
                });
            });
            var onTimer = new Action(() => {
                lock (timerDisposable) {
                    if (timerDisposable.IsDisposed)
                        return;
                }
                List<TSource> toPublish;
                lock (collectionSyncRoot) {
                    // Publish and create new collection
                    toPublish = currentCollection[0];
                    currentCollection[0] = null;
                }
                // A null slot means the batch was already flushed by a condition item or by
                // completion, so nothing is published.
                if (toPublish != null)
                    observer.OnNext(toPublish);
            });
            var onNext = new Action<TSource>(next => {
                List<TSource> toPublish = null;
                bool scheduleTimeout = false;
                lock (collectionSyncRoot) {
                    // A condition item takes the open batch, or starts a new one, and is published
                    // with it.
                    if (condition(next)) {
                        if (currentCollection[0] == null) {
                            toPublish = new List<TSource>();
                        } else {
                            toPublish = currentCollection[0];
                            currentCollection[0] = null;
                        }
                        toPublish.Add(next);
                    } else {
                        if (currentCollection[0] == null) {
                            // New collection, schedule timer
                            currentCollection[0] = new List<TSource>();
                            scheduleTimeout = true;
                        }
                        // Add item to collection
                        currentCollection[0].Add(next);
                    }
                }
                if (toPublish != null) {
                    // Flushes are scheduled without delay rather than called inline, so the
                    // observer is reached on the scheduler.
                    scheduler.Schedule(() => observer.OnNext(toPublish));
                } else {
                    if (scheduleTimeout) {
                        lock (timerDisposable) {
                            // Only the item that opens a batch starts a timer, and it is stored
                            // under the same lock that onTimer checks.
                            timerDisposable.Disposable = scheduler.Schedule(timeSpan, onTimer);
                        }
                    }
                }
            });

            // Disposing the result ends the source subscription and disposes the latest timer.
            return new CompositeDisposable(
                source.Subscribe(onNext, onError, onCompleted),
                timerDisposable
            );
        }
        private class SubscribeInterceptor<T> : IObservable<T> {
            private readonly Action<IObserver<T>> _onSubscribe;
            private readonly Action<IObserver<T>> _onUnsubscribe;
            private readonly IObservable<T> _source;

            public SubscribeInterceptor(IObservable<T> source, Action<IObserver<T>> onSubscribe = null, Action<IObserver<T>> onUnsubscribe = null) {
                _source = source;
                _onSubscribe = onSubscribe;
                _onUnsubscribe = onUnsubscribe;
            }

            public IDisposable Subscribe(IObserver<T> observer) {
                IDisposable subscription;
                try {
                    // The source is subscribed first. onSubscribe runs in finally afterwards, so
                    // it runs even when the source's Subscribe throws, and the exception still
                    // propagates.
                    subscription = _source.Subscribe(observer);
                    // On disposal, onUnsubscribe runs first and the source subscription is
                    // disposed in finally, so a throwing callback does not keep the subscription
                    // alive.
                    return Disposable.Create(() => {
                        try {
                            if (_onUnsubscribe != null)
                                _onUnsubscribe(observer);
                        } finally {
                            subscription.Dispose();
                        }
                    });
                } finally {
                    if (_onSubscribe != null)
                        _onSubscribe(observer);
                }
            }
        }

    }

}
