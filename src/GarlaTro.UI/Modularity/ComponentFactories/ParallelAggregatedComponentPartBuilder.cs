using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Modularity;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    ///	<summary>
    ///         Represents <see cref="BaseComponentPartBuilder" /> that is aggregated from
    ///         <see cref="Array" /> of <see cref="IPostCreateComponentStep" />.
    ///     </summary>
    public sealed class ParallelAggregatedComponentPartBuilder : BaseComponentPartBuilder
    {
        private readonly IPostCreateComponentStep[] _steps;

        ///	<summary>
        ///     	Initializes a new <see cref="ParallelAggregatedComponentPartBuilder" /> instance.
        ///     </summary>
        ///	<param name="steps"> Specifies a <see cref="Array" /> of <see cref="IPostCreateComponentStep" />. </param>
        public ParallelAggregatedComponentPartBuilder(params IPostCreateComponentStep[] steps) : this((IEnumerable<IPostCreateComponentStep>)steps)
        {}

        ///	<summary>
        ///     	Initializes a new <see cref="ParallelAggregatedComponentPartBuilder" /> instance.
        ///     </summary>
        ///	<param name="steps"> Specifies a <see cref="IEnumerable{T}" /> of <see cref="IPostCreateComponentStep" />. </param>
        public ParallelAggregatedComponentPartBuilder(IEnumerable<IPostCreateComponentStep> steps)
        {
            // The sequence is copied once, so later changes to the source do not affect the steps
            // run.
            _steps = steps.ToArray();
        }

        #region Overrides of BaseComponentPartFactory

        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            // With no steps the builder succeeds at once instead of waiting on an empty set.
            if (_steps.Length == 0)
            {
                return SucceededStepTask;
            }

            var tasks = new Task[_steps.Length];

            try
            {
                // Start each task.
                for (var i = 0; i < _steps.Length; i++)
                {
                    // Steps start together and run concurrently; a synchronous throw from any step
                    // stops the rest from being started and fails the whole builder.
                    tasks[i] = _steps[i].ExecuteAsync(context, component);
                }
            }
            catch (Exception exc)
            {
                context.ExceptionStrategy.HandleOrRethrow(exc);
                return FaultedStepTask;
            }

            // Get a task continuation for all tasks
            // started above.
            var taskFactory = GetTaskFactory(context);

            // All steps are awaited before the outcome is decided, so one failure does not cut the
            // others short.
            return taskFactory.ContinueWhenAll(tasks, completedTasks => OnProcessed(completedTasks, context));
        }

        private IPostCreateComponentStep OnProcessed(IEnumerable<Task> tasks, ComponentContext context)
        {
            List<Exception> exceptions = null;
            foreach (var aggregateException in tasks.Select(task => task.Exception))
            {
                if (aggregateException == null)
                {
                    continue;
                }

                if (exceptions == null)
                {
                    exceptions = new List<Exception>();
                }

                // Inner exceptions are flattened so each failure is handled on its own.
                exceptions.AddRange(aggregateException.InnerExceptions);
            }

            if (exceptions != null)
            {
                // Some task failed.
                foreach (var exception in exceptions)
                {
                    // A rethrowing strategy aborts on the first exception, leaving later ones
                    // unhandled.
                    context.ExceptionStrategy.HandleOrRethrow(exception);
                }

                return FaultedStep;
            }

            // Success.
            return SucceededStep;
        }

        #endregion
    }
}
