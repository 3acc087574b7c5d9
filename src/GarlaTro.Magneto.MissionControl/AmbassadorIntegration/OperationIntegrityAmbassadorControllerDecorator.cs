/*
 * Orders calls to a wrapped ambassador controller in two classes. View opening and bring-to-front
 * may overlap one another, but they start only after the last layout operation finishes. Layout
 * loads and reads wait for everything issued before them and hold back everything after. Two task
 * fields, shared under one lock, track the last layout operation and the combined completion of
 * all work since it; shutdown bypasses the ordering.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal sealed class OperationIntegrityAmbassadorControllerDecorator : IAmbassadorController
    {
        private readonly IAmbassadorController _controller;
        private readonly TaskScheduler _scheduler;
        private readonly TaskFactory _taskFactory;
        private readonly object _sync = new object();
        private Task _continuationTask = ThreadingExtensions.TrueTask;
        /// <summary>
        /// Completes when the last layout operation and every operation issued since it have
        /// finished.
        /// </summary>
        private Task _paralellTask = ThreadingExtensions.TrueTask;

        public OperationIntegrityAmbassadorControllerDecorator(IAmbassadorController controller,
                                                               TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(controller, nameof(controller));
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
            _controller = controller;
            _scheduler = scheduler;
            _taskFactory = new TaskFactory(_scheduler);
        }

        public Task<UiKey> OpenViewFromEntryPointAsync(UiKey entryPointComponentKey, UiKey correlationId)
        {
            return ExecuteParallelAsync(impl => impl.OpenViewFromEntryPointAsync(entryPointComponentKey, correlationId));
        }

        public Task<UiKey> OpenViewFromEntryPointAsync(UiKey entryPointComponentKey, UiKey correlationId, string serializedInnerState)
        {
            return ExecuteParallelAsync(impl => impl.OpenViewFromEntryPointAsync(entryPointComponentKey, correlationId, serializedInnerState));
        }

        public Task<bool> BringToFront(UiKey componentKey)
        {
            return ExecuteParallelAsync(impl => impl.BringToFront(componentKey));
        }

        public Task LoadLayoutAsync(BaseAmbassadorComponentLayout[] components)
        {
            return ExecuteContinuationAsync(impl => impl.LoadLayoutAsync(components));
        }

        public Task<BaseAmbassadorComponentLayout[]> GetLayoutAsync()
        {
            return ExecuteContinuationAsync(impl => impl.GetLayoutAsync());
        }

        public Task ShutdownApplicationAsync()
        {
            // Shutdown is passed straight through and waits on nothing queued here.
            return _controller.ShutdownApplicationAsync();
        }

        private Task<T> ExecuteParallelAsync<T>(Func<IAmbassadorController, Task<T>> action)
        {
            lock (_sync)
            {
                Task<T> result;
                // With no layout operation pending, the call starts at once, still inside the
                // lock.
                if (_continuationTask.IsCompleted)
                {
                    result = action(_controller);
                }
                else
                {
                    result = _continuationTask
                        .ContinueWith(_ => action(_controller), _scheduler)
                        .Unwrap(_scheduler);
                }

                // Folds this result into the running join. Example: open A and open B start at
                // once, and _paralellTask covers both; a following LoadLayoutAsync waits for A and
                // B, and an open issued after it waits for the load.
                _paralellTask = _taskFactory.ContinueWhenAll(new[] { result, _paralellTask }, _ => { });

                return result;
            }
        }

        private Task<T> ExecuteContinuationAsync<T>(Func<IAmbassadorController, Task<T>> action)
        {
            lock (_sync)
            {
                Task<T> result;
                if (_paralellTask.IsCompleted)
                {
                    result = action(_controller);
                }
                else
                {
                    // The continuation runs whatever state the prior tasks ended in, so a failed
                    // open does not block the layout call.
                    result = _paralellTask
                        .ContinueWith(_ => action(_controller), _scheduler)
                        .Unwrap(_scheduler);
                }

                // Both fields now point at this call, so later parallel calls and later layout
                // calls all queue behind it.
                _paralellTask = _continuationTask = result;

                return result;
            }
        }

        private Task ExecuteContinuationAsync(Func<IAmbassadorController, Task> action)
        {
            lock (_sync)
            {
                if (_paralellTask.IsCompleted)
                {
                    _continuationTask = action(_controller);
                }
                else
                {
                    // Same ordering as the generic overload, for layout operations that return no
                    // value.
                    _continuationTask = _paralellTask
                        .ContinueWith(_ => action(_controller), _scheduler)
                        .Unwrap(_scheduler);
                }

                _paralellTask = _continuationTask;
                return _continuationTask;
            }
        }
    }
}
