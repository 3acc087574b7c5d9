using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Common.Commands;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    ///     Base command builder class
    /// </summary>
    public abstract class BaseCommandComponentPartBuilder : BaseComponentPartBuilder
    {
        /// <summary>
        /// Stays on DefaultCallback, which stores the command in the command part, until
        /// WithCallback replaces it.
        /// </summary>
        private Action<IUiComponent, IExecuteNotifyCommand> _callback = DefaultCallback;

        private static readonly Action<IUiComponent, IExecuteNotifyCommand> DefaultCallback = OnCallback;

        /// <summary>
        /// Creates the command asynchronous.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="component">The component.</param>
        /// <returns>Task instance.</returns>
        protected abstract Task<ICommand> CreateCommandAsync(ComponentContext context, IUiComponent component);

        /// <summary>
        /// Withes the callback.
        /// </summary>
        /// <typeparam name="TComponent">The type of the component.</typeparam>
        /// <param name="callback">The callback.</param>
        /// <returns>Current instance.</returns>
        public BaseCommandComponentPartBuilder WithCallback<TComponent>(Action<TComponent, IExecuteNotifyCommand> callback)
            where TComponent : IUiComponent
        {
            // Replaces the default, so the command is no longer stored in the command part unless
            // the new callback does it. The cast throws InvalidCastException if the component is
            // not a TComponent; ProcessAsync catches that and gives the faulted step.
            _callback = delegate(IUiComponent component, IExecuteNotifyCommand command)
            {
                callback((TComponent) component, command);
            };
            return this;
        }

        /// <summary>
        ///     Processes the component asynchronously.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="component">The component.</param>
        /// <returns>Task instance.</returns>
        protected sealed override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            var taskFactory = GetTaskFactory(context);
            // ContinueWith runs on success and on failure alike. Reading Result of a faulted or
            // canceled task throws, and that lands in the catch below.
            return CreateCommandAsync(context, component).ContinueWith(commandTask =>
                {
                    try
                    {
                        IExecuteNotifyCommand command = DecorateCommand(component, commandTask.Result);
                        _callback(component, command);
                        return SucceededStep;
                    }
                    catch (Exception exception)
                    {
                        // When the exception strategy rethrows, the continuation faults and
                        // FaultedStep is not returned.
                        context.ExceptionStrategy.HandleOrRethrow(exception);
                        return FaultedStep;
                    }
                }, taskFactory);
        }

        /// <summary>
        /// Decorates the command.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="command">The command.</param>
        /// <returns>Decorated command.</returns>
        private static IExecuteNotifyCommand DecorateCommand(IUiComponent component, ICommand command)
        {
            // Order matters: the scheduler decorator wraps the permission decorator, so a command
            // runs on the part's scheduler and the permission check is the inner layer.
            command = DecorateWithObservablePermission(command, component);
            command = DecorateWithScheduler(command, component);
            return new ExecuteNotifyCommand(command);
        }

        /// <summary>
        /// Decorates the with observable permission.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="component">The component.</param>
        /// <returns>Decorated command or the original one.</returns>
        private static ICommand DecorateWithObservablePermission(ICommand command, IUiComponent component)
        {
            IObservablePermissionComponentPart observablePermission;
            // Without the part, or with a null permission, the command stays as it is.
            if (component.TryGetController(out observablePermission) && observablePermission.ObservablePermission != null)
            {
                return new ObservableCommandDecorator(command, observablePermission.ObservablePermission);
            }
            return command;
        }

        /// <summary>
        /// Decorates the with scheduler.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="component">The component.</param>
        /// <returns>Decorated command or the original one.</returns>
        private static ICommand DecorateWithScheduler(ICommand command, IUiComponent component)
        {
            ITaskFactoryComponentPart taskFactory;
            if (component.TryGetController(out taskFactory) && taskFactory.TaskFactory != null)
            {
                return new TaskSchedulerCommandDecorator(command, taskFactory.TaskFactory.Scheduler);
            }
            return command;
        }

        /// <summary>
        /// Sets the component command instance.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <param name="command">The command.</param>
        private static void OnCallback(IUiComponent component, IExecuteNotifyCommand command)
        {
            ICommandComponentPart commandPart;
            if (component.TryGetController(out commandPart))
            {
                commandPart.Command = command;
            }
        }
    }
}
