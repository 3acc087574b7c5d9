using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    ///     Groups multiple steps together and execute them each after
    ///     the other that one has successfully executed.
    /// </summary>
    public sealed class ContinuousAggregatedComponentPartBuilder
        : BaseComponentPartBuilder
    {
        private readonly bool _rethrowException;
        private readonly IPostCreateComponentStep[] _steps;

        /// <summary>
        ///     Creates a new <see cref="ContinuousAggregatedComponentPartBuilder"/> object.
        /// </summary>
        /// <param name="steps">The steps to be executed sequentially.</param>
        public ContinuousAggregatedComponentPartBuilder(params IPostCreateComponentStep[] steps)
            : this((IEnumerable<IPostCreateComponentStep>) steps)
        {

        }

        /// <summary>
        ///     Creates a new <see cref="ContinuousAggregatedComponentPartBuilder"/> object.
        /// </summary>
        /// <param name="steps">The steps to be executed sequentially.</param>
        public ContinuousAggregatedComponentPartBuilder(IEnumerable<IPostCreateComponentStep> steps)
            : this(false, steps)
        {

        }

        /// <summary>
        ///     Creates a new <see cref="ContinuousAggregatedComponentPartBuilder"/> object.
        /// </summary>
        /// <param name="rethrowException">
        ///     Whether the exception should be rethrown or not. When this parameter is false, the <see cref="FaultedStep"/>
        ///     and then <see cref="IExceptionStrategy.HandleOrRethrow"/> method is called. When the value is true, the exception is
        ///     transferred from <see cref="ProcessAsync"/> method so that the task that awaited the value will have the exception
        ///     available. This flag is useful to compose chain of steps that may be executed continuously but also execute some different
        ///     steps where this flag is true.
        /// </param>
        /// <param name="steps">The steps to be executed sequentially.</param>
        public ContinuousAggregatedComponentPartBuilder(bool rethrowException, IEnumerable<IPostCreateComponentStep> steps)
        {
            _rethrowException = rethrowException;
            _steps = steps.ToArray();
        }

        /// <summary>
        ///     Process the <see cref="IUiComponent" /> by executing the aggregated steps one after the other.
        /// </summary>
        /// <param name="context">The <see cref="ComponentContext" />.</param>
        /// <param name="component">The <see cref="IUiComponent" />.</param>
        /// <returns>
        ///     A <see cref="Task" /> that represents the post component step that completes when the operation
        ///     is finish.
        /// </returns>
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            // An empty sequence succeeds at once without allocating an execution.
            if (_steps.Length == 0)
            {
                return SucceededStepTask;
            }

            var execution = new ContinuationExecution(this, context, component);

            return execution.ExecuteAsync();
        }

        private sealed class ContinuationExecution
        {
            private readonly ContinuousAggregatedComponentPartBuilder _owner;
            private readonly ComponentContext _context;
            private readonly IUiComponent _component;
            private readonly TaskCompletionSource<IPostCreateComponentStep> _source;
            /// <summary>
            /// Starting at -1 makes the first Increment select index 0.
            /// </summary>
            private int _current = -1;

            public ContinuationExecution(ContinuousAggregatedComponentPartBuilder owner, 
                                         ComponentContext context, 
                                         IUiComponent component)
            {
                _owner = owner;
                _context = context;
                _component = component;
                _source = new TaskCompletionSource<IPostCreateComponentStep>();
            }

            private IPostCreateComponentStep[] Steps => _owner._steps;

            public Task<IPostCreateComponentStep> ExecuteAsync()
            {
                ExecuteNextStep();

                return _source.Task;
            }

            private void ExecuteNextStep()
            {
                // Incrementing atomically ensures that each index is taken once, even if a
                // continuation runs on a different thread.
                var next = Interlocked.Increment(ref _current);

                if (next < Steps.Length)
                {
                    var step = Steps[next];

                    ExecuteStep(step);

                    return;
                }

                // The result is only set after the last step has completed without error.
                _source.TrySetResult(_owner.SucceededStep);
            }

            private void ExecuteStep(IPostCreateComponentStep step)
            {
                try
                {
                    // Each step starts only after the previous one completes, so steps never
                    // overlap and run in array order.
                    step.ExecuteAsync(_context, _component)
                        .ContinueSynchronouslyWith(OnStepExecuted, _context.TaskFactory.Scheduler);
                }
                catch (System.Exception exception)
                {
                    HandleException(exception);
                }
            }

            private void HandleException(System.Exception exception)
            {
                if (_owner._rethrowException)
                {
                    // If we have a new task source, transfer the exception so that
                    // the owner of the task will know if something happened.
                    _source.TrySetException(exception);

                    return;
                }

                // The faulted result is set before the strategy runs, so the task is completed
                // even if HandleOrRethrow throws.
                _source.TrySetResult(_owner.FaultedStep);

                _context.ExceptionStrategy.HandleOrRethrow(exception);
            }

            private void OnStepExecuted(Task previousStepTask)
            {
                // If we have no exceptions then we can continue the operation
                // in the next continuation if we have one.
                if (previousStepTask.Exception == null)
                {
                    ExecuteNextStep();

                    return;
                }

                HandleException(previousStepTask.Exception);
            }
        }
    }
}
