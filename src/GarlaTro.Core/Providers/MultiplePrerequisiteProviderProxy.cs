/*
 * Combines several registered prerequisite providers into one answer, choosing OR or AND rules on
 * each call from prerequisite.IsMultipleByOr(). RegisterProvider adds providers to a shared list.
 * Every query (faulted, permitted, value) comes in synchronous, Task-based and observable forms,
 * and each form asks every listed provider and then merges the replies. Permission answers are
 * merged by CombineResult and values by the ByOr/ByAnd helpers: OR mode drops providers that fail,
 * while AND mode lets a failure surface. With no providers, permission is true, faulted is false
 * and values are an empty array.
 */
namespace GarlaTro.Core.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Common.Extensions;
    using Contracts;
    using Contracts.Prerequisites;

    internal sealed class MultiplePrerequisiteProviderProxy<TPrerequisite> : BasePrerequisiteProviderProxy
    {
        #region Fields

        /// <summary>
        /// Providers in registration order; value arrays built from them keep this order, minus any
        /// entries that get dropped.
        /// </summary>
        private readonly List<IPrerequisiteProviderDecorator> _prerequisiteProviders;

        #endregion

        #region Constructors and Destructors

        public MultiplePrerequisiteProviderProxy(TaskFactory taskFactory, IPrerequisiteProviderAggregator aggregator)
            : base(taskFactory, aggregator)
        {
            _prerequisiteProviders = new List<IPrerequisiteProviderDecorator>();
        }

        #endregion

        #region Methods

        protected override bool GetIsFaultedImpl(BasePrerequisite prerequisite)
        {
            // OR mode reports false whatever the providers say; in AND mode a single faulted
            // provider makes the result true.
            if (_prerequisiteProviders.Count == 0 || prerequisite.IsMultipleByOr())
            {
                return false;
            }

            return _prerequisiteProviders.Any(provider => provider.GetIsFaulted(prerequisite));
        }

        protected override Task<bool> GetIsFaultedImplAsync(BasePrerequisite prerequisite)
        {
            // The lambda itself returns a task, so StartNew yields a Task<Task<bool>>; Unwrap
            // flattens it so callers get the combined result rather than the inner task.
            return TaskFactory
                .StartNew(() =>
                {
                    if (_prerequisiteProviders.Count == 0 || prerequisite.IsMultipleByOr())
                    {
                        return ThreadingExtensions.FalseTask;
                    }

                    var providerTasks = new Task<bool>[_prerequisiteProviders.Count];
                    for (var x = 0; x < _prerequisiteProviders.Count; x++)
                    {
                        providerTasks[x] = _prerequisiteProviders[x].GetIsFaultedAsync(prerequisite);
                    }

                    // The continuation runs once every provider task has finished; reading Result
                    // of a faulted provider task rethrows inside it, so the combined task faults
                    // unless Any already stopped at an earlier true.
                    return TaskFactory.ContinueWhenAll(providerTasks, tasks => tasks.Any(providerTask => providerTask.Result));
                })
                .Unwrap(TaskFactory.Scheduler);
        }

        protected override Task<bool> GetIsPermittedImplAsync(BasePrerequisite prerequisite)
        {
            return TaskFactory
                .StartNew(() =>
                {
                    if (_prerequisiteProviders.Count == 0)
                    {
                        return ThreadingExtensions.TrueTask;
                    }

                    var providerTasks = new Task<bool>[_prerequisiteProviders.Count];
                    for (var x = 0; x < _prerequisiteProviders.Count; x++)
                    {
                        providerTasks[x] = _prerequisiteProviders[x].GetIsPermittedAsync(prerequisite);
                    }

                    // Same fan-out as the faulted check, but the finished results go through
                    // CombineResult, so OR needs one true and AND needs all true.
                    return TaskFactory.ContinueWhenAll(providerTasks, tasks => CombineResult(tasks, providerTask => providerTask.Result, prerequisite));
                })
                .Unwrap(TaskFactory.Scheduler);
        }

        protected override IObservable<bool> GetObservableIsPermittedImpl(BasePrerequisite prerequisite)
        {
            if (_prerequisiteProviders.Count == 0)
            {
                return Observable.Return(true);
            }

            // CombineLatest emits only after every provider stream has produced a value, then
            // applies the OR/AND rule again each time any of them changes.
            return _prerequisiteProviders
                .Select(provider => provider.ObservePermission(prerequisite))
                .CombineLatest(permissions => CombineResult(permissions, permission => permission, prerequisite));
        }

        protected override bool GetIsPermittedImpl(BasePrerequisite prerequisite)
        {
            // Any/All query providers lazily, so OR stops at the first permitting provider and AND
            // at the first refusing one.
            return CombineResult(_prerequisiteProviders, provider => provider.GetIsPermitted(prerequisite), prerequisite);
        }

        protected override Task<T> GetValueImplAsync<T>(BasePrerequisite prerequisite)
        {
            // Generic casts go through Object because the compiler cannot relate T to
            // TPrerequisite[]; when T is exactly the array type, the task itself can be cast.
            if (typeof(T) == typeof(TPrerequisite[]))
            {
                return (Task<T>)(Object)GetValuesAsync<TPrerequisite>(prerequisite);
            }

            if (typeof(T) == typeof(IEnumerable<TPrerequisite>))
            {
                // Task<T> is not covariant, so a Task<TPrerequisite[]> cannot be cast to
                // Task<IEnumerable<TPrerequisite>>; the continuation casts the finished array
                // instead.
                return GetValuesAsync<TPrerequisite>(prerequisite)
                    .ContinueWith(task => (T)(Object)task.Result, TaskFactory);
            }

            // Any other T yields an already-faulted task rather than a synchronous throw.
            return ThreadingExtensions.FromException<T>(new InvalidCastException(String.Format(CultureInfo.CurrentCulture, "Can not cast type {0} to " + " type {1}", typeof(TPrerequisite[]), typeof(T))));
        }

        protected override T GetValueImpl<T>(BasePrerequisite prerequisite)
        {
            if (typeof(T) == typeof(TPrerequisite[]) || typeof(T) == typeof(IEnumerable<TPrerequisite>))
            {
                return (T)(Object)(prerequisite.IsMultipleByOr() ? CombineValuesByOr(prerequisite) : CombineValuesByAnd(prerequisite));
            }

            throw new InvalidCastException(String.Format(CultureInfo.CurrentCulture, "Can not cast type {0} to " + " type {1}", typeof(TPrerequisite[]), typeof(T)));
        }

        protected override IObservable<T> GetObservableValueImpl<T>(BasePrerequisite prerequisite)
        {
            if (typeof(T) == typeof(TPrerequisite[]) || typeof(T) == typeof(IEnumerable<TPrerequisite>))
            {
                if (_prerequisiteProviders.Count == 0)
                {
                    // With no providers, a single empty array is emitted and the sequence
                    // completes.
                    return (IObservable<T>)(Object)Observable.Return(new TPrerequisite[0]);
                }

                return (IObservable<T>)(Object)(prerequisite.IsMultipleByOr() ? CombineObservableByOr(prerequisite) : CombineObservableByAnd(prerequisite));
            }

            return Observable.Throw<T>(new InvalidCastException(String.Format(CultureInfo.CurrentCulture, "Can not cast type {0} to " + " type {1}", typeof(TPrerequisite[]), typeof(T))));
        }

        protected override void RegisterProvider(IPrerequisiteProviderDecorator provider)
        {
            lock (_prerequisiteProviders)
            {
                _prerequisiteProviders.Add(provider);
            }
        }

        protected override void OnComplete()
        {
        }

        #endregion

        #region  Class Methods

        /// <summary>
        /// An empty input counts as permitted. Otherwise OR uses Any and AND uses All; for example,
        /// [false,true] gives true under OR and false under AND.
        /// </summary>
        private static bool CombineResult<T>(ICollection<T> items, Func<T, bool> predicate, IPrerequisite prerequisite)
        {
            if (items.Count == 0)
            {
                return true;
            }

            return prerequisite.IsMultipleByOr() ? items.Any(predicate) : items.All(predicate);
        }

        private static T[] CombineTasksByOr<T>(Task<T>[] tasks)
        {
            var values = new List<T>(tasks.Length);

            for (var x = 0; x < tasks.Length; x++)
            {
                var task = tasks[x];
                // Faulted and cancelled tasks are skipped, so their Result is never read; for
                // example, three tasks with one faulted give a two-element array.
                if (task.Exception == null && !task.IsCanceled)
                {
                    values.Add(task.Result);
                }
            }

            return values.ToArray();
        }

        private static T[] CombineTasksByAnd<T>(Task<T>[] tasks)
        {
            // Every faulted or cancelled task is collected before throwing, so the
            // AggregateException reports all failures, not just the first; a cancellation carries
            // no exception of its own and is represented by a new OperationCanceledException.
            var exceptions = new List<Exception>();
            for (var x = 0; x < tasks.Length; x++)
            {
                var task = tasks[x];
                if (task.IsFaulted)
                {
                    exceptions.Add(task.Exception);
                }
                else if (task.IsCanceled)
                {
                    exceptions.Add(new OperationCanceledException());
                }
            }

            if (exceptions.Count != 0)
            {
                throw new AggregateException(exceptions);
            }

            // Reached only when all tasks ran to completion, so reading Result cannot throw here.
            var values = new T[tasks.Length];
            for (var x = 0; x < tasks.Length; x++)
            {
                values[x] = tasks[x].Result;
            }

            return values;
        }

        private TPrerequisite[] CombineValuesByOr(BasePrerequisite prerequisite)
        {
            var values = new List<TPrerequisite>(_prerequisiteProviders.Count);

            foreach (var provider in _prerequisiteProviders)
            {
                // An exception from a provider is swallowed, so that provider simply adds no value
                // in OR mode.
                try
                {
                    values.Add(provider.GetValue<TPrerequisite>(prerequisite));
                }
                catch
                {
                }
            }

            return values.ToArray();
        }

        private TPrerequisite[] CombineValuesByAnd(BasePrerequisite prerequisite)
        {
            // The first provider that throws ends the whole call with its exception.
            return _prerequisiteProviders
                .Select(provider => provider.GetValue<TPrerequisite>(prerequisite))
                .ToArray();
        }

        private IObservable<TPrerequisite[]> CombineObservableByOr(BasePrerequisite prerequisite)
        {
            // Each provider stream has its errors replaced by completion. DefaultIfEmpty then
            // makes a stream that ends without values still yield one default Container, so
            // CombineLatest, which needs a value from every source, can emit. Entries without
            // HasValue are filtered out of the array.
            return _prerequisiteProviders
                .Select(provider =>
                    provider
                    .ObserveValue<TPrerequisite>(prerequisite)
                    .Catch((Exception exception) => Observable.Empty<TPrerequisite>())
                    .Select(x => new Container<TPrerequisite>(x))
                    .DefaultIfEmpty())
                .CombineLatest(values => values.Where(x => x.HasValue).Select(x => x.Value).ToArray());
        }

        private IObservable<TPrerequisite[]> CombineObservableByAnd(BasePrerequisite prerequisite)
        {
            // There is no Catch here, so an error from any provider ends the combined sequence; a
            // provider that completes empty still yields a default Container, which is dropped
            // from the array.
            return _prerequisiteProviders
                .Select(provider =>
                    provider
                    .ObserveValue<TPrerequisite>(prerequisite)
                    .Select(x => new Container<TPrerequisite>(x))
                    .DefaultIfEmpty())
                .CombineLatest(values => values.Where(x => x.HasValue).Select(x => x.Value).ToArray());
        }

        private Task<T[]> GetValuesAsync<T>(BasePrerequisite prerequisite)
        {
            if (_prerequisiteProviders.Count == 0)
            {
                return ThreadingExtensions.FromValue(new T[0]);
            }

            var providerTasks = new Task<T>[_prerequisiteProviders.Count];
            // A provider that throws while creating its task, instead of returning a faulted one,
            // fails the whole result even in OR mode.
            try
            {
                for (var x = 0; x < _prerequisiteProviders.Count; x++)
                {
                    providerTasks[x] = _prerequisiteProviders[x].GetValueAsync<T>(prerequisite);
                }
            }
            catch (Exception exception)
            {
                return ThreadingExtensions.FromException<T[]>(exception);
            }

            return TaskFactory.ContinueWhenAll(providerTasks, tasks => prerequisite.IsMultipleByOr() ? CombineTasksByOr(tasks) : CombineTasksByAnd(tasks));
        }

        #endregion
    }
}
