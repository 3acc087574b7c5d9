using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using System;
using System.Threading.Tasks;
using GarlaTro.UI.Modularity;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    /// Defines a component step that executes once a component is created.
    /// </summary>
    public sealed class PostCreateComponentStep
        : IPostCreateComponentStep
    {
        /// <summary>
        /// Every constructor reduces its delegate to this one shape, so ExecuteAsync never needs to
        /// know which overload was used.
        /// </summary>
        private readonly Func<ComponentContext, IUiComponent, Task> _execute;

        /// <summary>
        /// Initializes a new instance of the <see cref="PostCreateComponentStep"/> class with the specified action.
        /// </summary>
        /// <param name="action">Raised when the post-create of a component is necessary.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="action"/> is null.
        /// </exception>
        public PostCreateComponentStep(Action<ComponentContext> action)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            // Synchronous actions run inline on the calling thread and report completion with an
            // already finished task; an exception thrown by the action escapes ExecuteAsync
            // directly instead of faulting a task.
            _execute = (context, component) =>
            {
                action(context);
                return ThreadingExtensions.TrueTask;
            };
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PostCreateComponentStep"/> class with the specified action.
        /// </summary>
        /// <param name="action">Raised when the post-create of a component is necessary.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="action"/> is null.
        /// </exception>
        public PostCreateComponentStep(Action<IUiComponent> action)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            // Same inline wrapping as above; the context is ignored and only the component reaches
            // the action.
            _execute = (context, component) =>
            {
                action(component);
                return ThreadingExtensions.TrueTask;
            };
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PostCreateComponentStep"/> class with the specified action.
        /// </summary>
        /// <param name="action">Raised when the post-create of a component is necessary.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="action"/> is null.
        /// </exception>
        public PostCreateComponentStep(Action<ComponentContext, IUiComponent> action)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            // Same inline wrapping as above, passing both context and component.
            _execute = (context, component) =>
            {
                action(context, component);
                return ThreadingExtensions.TrueTask;
            };
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PostCreateComponentStep"/> class with the specified action.
        /// </summary>
        /// <param name="taskFactoryFunc">Task factory in which to execute the <paramref name="action"/>.</param>
        /// <param name="action">Raised when the post-create of a component is necessary.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="action"/> is null.
        /// <paramref name="taskFactoryFunc"/> is null.
        /// </exception>
        public PostCreateComponentStep(Func<ComponentContext, TaskFactory> taskFactoryFunc, Action<ComponentContext, IUiComponent> action)
        {
            // The action is checked before the factory, so when both are null the reported
            // parameter is action.
            Guard.ArgumentIsNotNull(action, nameof(action));
            Guard.ArgumentIsNotNull(taskFactoryFunc, nameof(taskFactoryFunc));

            // The factory is chosen per execution from the context, so one step instance can run
            // on whichever scheduler each context supplies, such as the UI task factory. An
            // exception in the action faults the returned task instead of being thrown.
            _execute = (context, component) => taskFactoryFunc(context).StartNew(() => action(context, component));
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PostCreateComponentStep"/> class with the specified action.
        /// </summary>
        /// <param name="action">Raised when the post-create of a component is necessary.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="action"/> is null.
        /// </exception>
        public PostCreateComponentStep(Func<ComponentContext, IUiComponent, Task> action)
        {
            Guard.ArgumentIsNotNull(action, nameof(action));

            // The supplied task is returned as is; a null task from the delegate is passed
            // straight on to the caller.
            _execute = action;
        }

        /// <summary>
        /// Raised when the post-create of a component is necessary.
        /// </summary>
        /// <param name="context">Component context.</param>
        /// <param name="component">UI component.</param>
        /// <returns>A representation of an executing operation.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="context"/> is null.
        /// <paramref name="component"/> is null.
        /// </exception>
        public Task ExecuteAsync(ComponentContext context, IUiComponent component)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));
            Guard.ArgumentIsNotNull(component, nameof(component));

            // Arguments are checked here instead of inside each wrapper, so every constructor form
            // gets the same null checks.
            return _execute(context, component);
        }
    }
}
