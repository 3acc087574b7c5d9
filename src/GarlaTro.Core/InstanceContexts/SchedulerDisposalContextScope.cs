/*
 * Collects disposables under a context key and disposes all of them on a given TaskScheduler when
 * closed. The scope is its own disposal context: a lookup for IDisposalContext returns this
 * object, and cloning returns the same instance, so every clone shares one list. Subscribe and
 * CloseAsync coordinate through a lock, and once the scope is closed the list is gone.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;

using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.InstanceContexts
{
    internal sealed class SchedulerDisposalContextScope : BaseInstanceContextScope, IDisposalContextController, IDisposalContext
    {
        private readonly object _sync = new Object();

        private readonly InstanceContextKey _contextKey;
        private readonly TaskScheduler _scheduler;

        /// <summary>
        /// Null after CloseAsync; Subscribe then ignores new disposables, and any later close
        /// returns at once.
        /// </summary>
        private List<IDisposable> _disposables = new List<IDisposable>();

        public SchedulerDisposalContextScope(InstanceContextKey contextKey, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(scheduler, "scheduler");

            _contextKey = contextKey;
            _scheduler = scheduler;
        }

        public InstanceContextKey ContextKey
        {
            get { return _contextKey; }
        }

        public IDisposalContext Context
        {
            get { return this;}
        }

        /// <summary>
        /// Matches only when the requested key applies to this scope's key and T is exactly
        /// IDisposalContext. Any other T, even an interface this class implements, gets false.
        /// </summary>
        public override bool TryGetContext<T>(InstanceContextKey contextKey, out T context)
        {
            if (contextKey.IsApplicableTo(_contextKey) && typeof(T) == typeof(IDisposalContext))
            {
                context = (T) (Object) this;
                return true;
            }

            context = default(T);
            return false;
        }

        public override IInstanceContextScope Clone()
        {
            return this;
        }

        public void Subscribe(IDisposable disposable)
        {
            Guard.ArgumentIsNotNull(disposable, "disposable");

            lock (_sync)
            {
                if (_disposables != null)
                {
                    _disposables.Add(disposable);
                }
            }
        }

        /// <summary>
        /// The list is taken and cleared under the lock, so each disposable is handed out once even
        /// when calls run concurrently. Dispose itself runs outside the lock.
        /// </summary>
        public Task CloseAsync()
        {
            List<IDisposable> disposables;
            lock (_sync)
            {
                if (_disposables == null)
                {
                    return ThreadingExtensions.TrueTask;
                }

                disposables = _disposables;
                _disposables = null;
            }

            if (disposables.Count == 0)
            {
                return ThreadingExtensions.TrueTask;
            }

            // Creates one task per disposable, all queued on the scope's scheduler, so their order
            // and parallelism depend on that scheduler.
            Task[] tasks = new Task[disposables.Count];
            for (int i = 0; i < disposables.Count; i++)
            {
                //-V3080
                tasks[i] = Task.Factory.StartNew(disposables[i].Dispose, CancellationToken.None, TaskCreationOptions.None, _scheduler);
            }

            // The empty continuation completes once every dispose task has finished. It does not
            // observe their outcome, so an exception from Dispose does not fault the returned
            // task.
            return Task.Factory.ContinueWhenAll(
                tasks, t => { },
                CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, _scheduler);
        }

        IInstanceContext IInstanceContext.Clone()
        {
            return this;
        }
    }
}
