/*
 * Base for post-create steps that work in two stages: a subclass's ProcessAsync does the work and
 * returns the next step, and ExecuteAsync then runs that step, so steps chain into a pipeline. The
 * succeeded and faulted follow-ups and an optional task factory provider are set through the
 * internal setters before execution, and any left unset stay null. A null next step ends the chain
 * with a completed task.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    /// Base component part builder class.
    /// </summary>
    public abstract class BaseComponentPartBuilder : IPostCreateComponentStep
    {
        /// <summary>
        /// Shared completed task whose result is null. SucceededStepTask and FaultedStepTask hand
        /// it out when their step is unset, so ProcessContinuation treats it as the end of the
        /// chain.
        /// </summary>
        private static readonly Task<IPostCreateComponentStep> NullStepTask = 
            ((IPostCreateComponentStep) null).FromValue();

        private IPostCreateComponentStep _succeededStep;
        private Task<IPostCreateComponentStep> _succeededStepTask;
        private IPostCreateComponentStep _faultedStep;
        private Task<IPostCreateComponentStep> _faultedStepTask;
        private Func<ComponentContext, TaskFactory> _taskFactoryProvider;

        protected IPostCreateComponentStep SucceededStep
        {
            get
            {
                return _succeededStep;
            }
        }

        protected IPostCreateComponentStep FaultedStep
        {
            get
            {
                return _faultedStep;
            }
        }

        /// <summary>
        /// Wraps the succeeded step in a completed task on the first read and reuses that task
        /// afterwards. The cached task is only created once a step has been set.
        /// </summary>
        protected Task<IPostCreateComponentStep> SucceededStepTask
        {
            get
            {
                if (_succeededStep == null)
                {
                    return NullStepTask;
                }
                if (_succeededStepTask == null)
                {
                    _succeededStepTask = _succeededStep.FromValue();
                }
                return _succeededStepTask;
            }
        }

        protected Task<IPostCreateComponentStep> FaultedStepTask
        {
            get
            {
                if (_faultedStep == null)
                {
                    return NullStepTask;
                }
                if (_faultedStepTask == null)
                {
                    _faultedStepTask = _faultedStep.FromValue();
                }
                return _faultedStepTask;
            }
        }

        /// <summary>
        /// Processes the component asynchronously.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="component">The component.</param>
        /// <returns>Task instance.</returns>
        protected abstract Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component);

        /// <summary>
        /// Executes the asynchronous.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="component">The component.</param>
        public Task ExecuteAsync(ComponentContext context, IUiComponent component)
        {
            Guard.ArgumentIsNotNull(context, "context");
            Guard.ArgumentIsNotNull(component, "component");

            // Reading task.Result rethrows if ProcessAsync faulted, so no follow-up step runs in
            // that case. The continuation itself returns a Task, and Unwrap flattens it so the
            // returned task finishes only after the follow-up step's own ExecuteAsync finishes.
            return ProcessAsync(context, component).ContinueSynchronouslyWith(task => 
                ProcessContinuation(context, component, task.Result), context.TaskFactory.Scheduler).Unwrap(context.TaskFactory.Scheduler);
        }

        /// <summary>
        /// Sets the task factory provider.
        /// </summary>
        /// <param name="taskFactoryProvider">The task factory provider.</param>
        internal void SetTaskFactory(Func<ComponentContext, TaskFactory> taskFactoryProvider)
        {
            Guard.ArgumentIsNotNull(taskFactoryProvider, "taskFactoryProvider");
            _taskFactoryProvider = taskFactoryProvider;
        }

        /// <summary>
        /// Sets the continuation step.
        /// </summary>
        /// <param name="step">The step.</param>
        internal void SetSucceededStep(IPostCreateComponentStep step)
        {
            Guard.ArgumentIsNotNull(step, "step");
            _succeededStep = step;
        }

        /// <summary>
        /// Sets the faulted step.
        /// </summary>
        /// <param name="step">The step.</param>
        internal void SetFaultedStep(IPostCreateComponentStep step)
        {
            Guard.ArgumentIsNotNull(step, "step");
            _faultedStep = step;
        }

        /// <summary>
        /// Subclasses call this to choose where their work runs: the provider given to
        /// SetTaskFactory wins, and otherwise the context's own TaskFactory is used.
        /// </summary>
        protected TaskFactory GetTaskFactory(ComponentContext context)
        {
            return _taskFactoryProvider == null ? context.TaskFactory : _taskFactoryProvider(context);
        }

        private static Task ProcessContinuation(ComponentContext context, IUiComponent component, IPostCreateComponentStep step)
        {
            if (step != null)
            {
                return step.ExecuteAsync(context, component);
            }
            // With no next step, the chain ends here with an already completed task.
            return ThreadingExtensions.TrueTask;
        }
    }
}
