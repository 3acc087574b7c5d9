/*
 * Fans each observer call out to every wrapped IAmbassadorObserver and folds their tasks into one
 * task. Each API method wraps its call in a lambda and passes it to one of the two ExecuteAsync
 * helpers. The generic helper combines the per-observer results through an aggregator: any-true
 * for window opens, and concatenation via Merge for related applications. The other helper only
 * waits for all observers and passes failures on. The observer array and the TaskFactory, whose
 * scheduler runs the combining continuations, are fixed at construction, while progress
 * notifications are merged straight from all observers' streams.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification;

namespace GarlaTro.Magneto.Ambassador.AmbassadorObservers
{
    internal sealed class AggregateAmbassadorObserver : IAmbassadorObserver
    {
        /// <summary>
        /// The order of this array sets the order of the values handed to the aggregators, and so
        /// the order of the merged related-application groups.
        /// </summary>
        private readonly IAmbassadorObserver[] _observers;
        /// <summary>
        /// Its Scheduler runs both the ContinueWhenAll continuations and the unwrapping of the
        /// combined task.
        /// </summary>
        private readonly TaskFactory _taskFactory;

        public AggregateAmbassadorObserver(IAmbassadorObserver[] observers, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(observers, nameof(observers));
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));

            this._observers = observers;
            this._taskFactory = taskFactory;
        }

        //---------------------- API ----------------------------

        public Task OnOpenComponentAsync(IAmbassadorComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            return ExecuteAsync(observer => observer.OnOpenComponentAsync(descriptor));
        }

        public Task<bool> OnOpenWindowComponentAsync(IAmbassadorWindowComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

            // With no observers the result is false; otherwise it is true if at least one observer
            // returns true, e.g. results false, true, false give true.
            return ExecuteAsync(observer => observer.OnOpenWindowComponentAsync(descriptor), false, values => values.Any(x => x));
        }

        public Task OnCloseComponentAsync(UiKey componentKey)
        {
            return ExecuteAsync(observer => observer.OnCloseComponentAsync(componentKey));
        }

        public Task OnSaveAndClose(UiKey[] entryPointInstanceIdContext)
        {
            return ExecuteAsync(observer => observer.OnSaveAndClose(entryPointInstanceIdContext));
        }

        public Task<ComponentRelatedApplicationGroupDescriptor[]> OnGetRelatedApplications(IAmbassadorComponentDescriptor descriptor)
        {
            // No observers yield an empty array; with several observers their group arrays are
            // joined end to end in observer order.
            return ExecuteAsync(observer => observer.OnGetRelatedApplications(descriptor), new ComponentRelatedApplicationGroupDescriptor[0], values => this.Merge(values));
        }

        public Task OnRelatedApplicationLaunch(string applicationIdentifier)
        {
            return ExecuteAsync(observer => observer.OnRelatedApplicationLaunch(applicationIdentifier));
        }

        public IObservable<BaseNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>> OnGetEntryPointProgressNotifications()
        {
            // Unlike the other members, this does not go through ExecuteAsync: the streams of all
            // observers are interleaved into one observable.
            return Observable.Merge(this._observers.Select(x => x.OnGetEntryPointProgressNotifications()));
        }

        private ComponentRelatedApplicationGroupDescriptor[] Merge(ComponentRelatedApplicationGroupDescriptor[][] values)
        {
            // The buffer size is the total of all lengths; e.g. arrays of 2, 0 and 3 items give 5
            // slots, copied at offsets 0, 2 and 2.
            ComponentRelatedApplicationGroupDescriptor[] buffer = new ComponentRelatedApplicationGroupDescriptor[values.Sum(x => x.Length)];
            int bufferOffset = 0;

            foreach (ComponentRelatedApplicationGroupDescriptor[] item in values)
            {
                Array.Copy(item, 0, buffer, bufferOffset, item.Length);
                bufferOffset += item.Length;
            }

            return buffer;
        }

        /// <summary>
        /// Zero observers give defaultValue without calling function, and a single observer's task
        /// is returned as it is, so the aggregator is skipped; only two or more observers are
        /// combined.
        /// </summary>
        private Task<T> ExecuteAsync<T>(Func<IAmbassadorObserver, Task<T>> function, T defaultValue, Func<T[], T> aggregator)
        {
            if (this._observers.Length == 0)
            {
                return defaultValue.FromValue();
            }

            if (this._observers.Length == 1)
            {
                Task<T> resultTask;

                try
                {
                    resultTask = function(this._observers[0]);
                }
                catch (Exception exception)
                {
                    // A synchronous throw from function becomes a failed task, so the caller sees
                    // the failure the same way as if function had returned a faulted task.
                    resultTask = exception.FromException<T>();
                }

                return resultTask;
            }
            else
            {
                Task<T>[] tasks = new Task<T>[this._observers.Length];

                for (int i = 0; i < this._observers.Length; i++)
                {
                    try
                    {
                        // Every observer is called before anything is awaited, and a throw from
                        // one is caught here so the loop still reaches the remaining observers.
                        tasks[i] = function(this._observers[i]);
                    }
                    catch (Exception exception)
                    {
                        tasks[i] = exception.FromException<T>();
                    }
                }

                // ContinueWhenAll waits for every task, failed ones included, before the
                // continuation runs on the factory's scheduler.
                return this._taskFactory
                    .ContinueWhenAll<T, Task<T>>(
                        tasks,
                        items =>
                        {
                            AggregateException aggregateException = items.AggregateExceptions();

                            // One failed observer makes the whole combined task fail, so the
                            // aggregator runs only when every observer has succeeded.
                            if (aggregateException != null)
                            {
                                throw aggregateException;
                            }

                            T[] values = new T[items.Length];

                            for (int i = 0; i < items.Length; i++)
                            {
                                // Results are read after the exception check and in observer
                                // order, so values[i] belongs to _observers[i].
                                values[i] = items[i].Result;
                            }

                            // The continuation returns a task, which is why Unwrap follows: the
                            // caller gets Task<T> rather than a task of a task.
                            return aggregator(values).FromValue();
                        })
                    .Unwrap(this._taskFactory.Scheduler);
            }
        }

        /// <summary>
        /// Same dispatch as the generic overload, but for calls with no result: it only waits for
        /// all observers and passes their failures on.
        /// </summary>
        private Task ExecuteAsync(Func<IAmbassadorObserver, Task> function)
        {
            if (this._observers.Length == 0)
            {
                return ThreadingExtensions.TrueTask;
            }

            if (this._observers.Length == 1)
            {
                Task resultTask;

                try
                {
                    resultTask = function(this._observers[0]);
                }
                catch (Exception exception)
                {
                    // FromException<int> is used only because a Task is needed here; the int type
                    // carries no value.
                    resultTask = exception.FromException<int>();
                }

                return resultTask;
            }
            else
            {
                Task[] tasks = new Task[this._observers.Length];

                for (int i = 0; i < this._observers.Length; i++)
                {
                    try
                    {
                        tasks[i] = function(this._observers[i]);
                    }
                    catch (Exception exception)
                    {
                        tasks[i] = exception.FromException<int>();
                    }
                }

                return this._taskFactory
                    .ContinueWhenAll<Task<bool>>(
                        tasks,
                        items =>
                        {
                            AggregateException aggregateException = items.AggregateExceptions();

                            if (aggregateException != null)
                            {
                                throw aggregateException;
                            }

                            // Once every observer has succeeded, the combined task ends with the
                            // shared TrueTask, whose bool is hidden behind the Task return type.
                            return ThreadingExtensions.TrueTask;
                        })
                    .Unwrap(this._taskFactory.Scheduler);
            }
        }
    }
}
