/*
 * Runs after a component is created: it reads the component's metadata, checks its permission, and
 * then resolves a command and, if declared, a UI factory from the prerequisite repository. Each
 * result is handed to a caller-supplied callback. Whenever both the permission and build callbacks
 * run, the permission callback runs first, and it receives false whenever the build callback gets
 * the shared faulted command. The command and the UI factory are resolved in parallel, and the
 * returned task ends when both have ended.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Common.Commands;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Contracts.Modularity.MetadataReaders;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;

namespace BrariVan.Shell.Core.Modularity.ComponentFactories
{
    public sealed class CommandBuilderStep
        : IPostCreateComponentStep
    {
        private readonly Func<ComponentContext, IUiComponent, ICommand, Task> _buildAction;
        private readonly Action<ComponentContext, IUiComponent, IUiFactory> _uiFactoryAction;
        private readonly Action<ComponentContext, IUiComponent, bool> _permissionAction;

        public CommandBuilderStep(Action<ComponentContext, IUiComponent, IExecuteNotifyCommand> buildAction)
            : this(buildAction, (a, c, e) => { }, (a, c, e) => { })
        {
        }

        public CommandBuilderStep(Action<ComponentContext, IUiComponent, IExecuteNotifyCommand> buildAction,
            Action<ComponentContext, IUiComponent, IUiFactory> uiFactoryAction,
            Action<ComponentContext, IUiComponent, bool> permissionAction)
        {
            Guard.ArgumentIsNotNull(buildAction, @"buildAction");
            Guard.ArgumentIsNotNull(uiFactoryAction, @"uiFactoryAction");
            Guard.ArgumentIsNotNull(permissionAction, @"permissionAction");
            
            _uiFactoryAction = uiFactoryAction;
            _permissionAction = permissionAction;

            // Every command, the faulted default included, is wrapped in an ExecuteNotifyCommand
            // before the caller's callback sees it. The completed task that comes back lets
            // BuildCommandAsync chain a continuation on it.
            _buildAction = (context, component, icon) =>
            {
                buildAction(context, component, new ExecuteNotifyCommand(icon));

                return ThreadingExtensions.TrueTask;
            };
        }

        public Task ExecuteAsync(ComponentContext context, IUiComponent component)
        {
            Guard.ArgumentIsNotNull(context, @"context");
            Guard.ArgumentIsNotNull(component, @"component");

            MetadataReader reader = new MetadataReader();

            context.Metadata.Accept(reader);

            // With no command prerequisite in the metadata, nothing is resolved and no callback
            // runs.
            if (reader.CommandPrerequisite == null)
                return ThreadingExtensions.TrueTask;

            // Permission defaults to TruePrerequisite.Value when the metadata carries no
            // PermissionComponentMetadata. If the permission query faulted, reading Result below
            // throws and faults the returned task.
            return context.PrerequisiteRepository.GetIsPermittedAsync(reader.Permission).
                ContinueWith(permissionTask =>
                {
                    // A denied component still gets a command, the shared faulted one, and its UI
                    // factory is never resolved.
                    if (!permissionTask.Result)
                    {
                        _permissionAction(context, component, false);
                        _buildAction(context, component, FaultedCommand.Default);
                        return ThreadingExtensions.TrueTask;
                    }

                    // The empty continuation only marks the point where both builds have ended. It
                    // completes however those tasks finished, so their failures rely on the
                    // handling inside each build.
                    return context.TaskFactory.ContinueWhenAll(new[]
                    {
                        BuildCommandAsync(context, component, reader),
                        BuildUiFactoryAsync(context, component, reader)
                    }, a => { });
                }, context.TaskFactory).
                Unwrap(context.TaskFactory.Scheduler);
        }

        private Task BuildCommandAsync(ComponentContext context, IUiComponent component, MetadataReader reader)
        {
            return context.PrerequisiteRepository.GetValueAsync(reader.CommandPrerequisite).
                ContinueWith(task =>
                {
                    try
                    {
                        // A cancelled lookup carries no exception, so only a faulted one reaches
                        // the exception strategy. If the strategy does not rethrow, the component
                        // falls back to the faulted command.
                        if (task.IsCanceled || task.IsFaulted)
                        {
                            if (task.Exception != null)
                                context.ExceptionStrategy.HandleOrRethrow(task.Exception);

                            _permissionAction(context, component, false);

                            return _buildAction(context, component, FaultedCommand.Default);
                        }

                        // The parameter comes from GetParameterValue, so a declared value type
                        // with no value set yields its default, for example 0 for int.
                        ICommand command = task.Result.Create(component, reader.GetParameterValue());

                        IObservable<bool> observable = context.PrerequisiteRepository.ObservePermission(reader.ObservablePermission);

                        // The inner decorator is given the observable permission, which also
                        // defaults to TruePrerequisite.Value, and the outer decorator is given the
                        // UI scheduler.
                        TaskSchedulerCommandDecorator decoratedCommand = new
                            TaskSchedulerCommandDecorator(new ObservableCommandDecorator(command, observable),
                            context.UiTaskFactory.Scheduler);

                        _permissionAction(context, component, true);

                        return _buildAction(context, component, decoratedCommand)
                            .ContinueWith(buildTask =>
                            {
                                if (buildTask.Exception != null)
                                    context.ExceptionStrategy.HandleOrRethrow(buildTask.Exception);
                            }, context.TaskFactory);
                    }
                    catch (Exception exception)
                    {
                        // Synchronous failures, such as from Create or either callback, go to
                        // HandleOrRethrow. If it returns, the step ends with a completed task.
                        context.ExceptionStrategy.HandleOrRethrow(exception);
                    }

                    return ThreadingExtensions.TrueTask;
                }, context.TaskFactory).
                Unwrap(context.TaskFactory.Scheduler);
        }

        private Task BuildUiFactoryAsync(ComponentContext context, IUiComponent component, MetadataReader reader)
        {
            // An already completed task lets ContinueWhenAll proceed when there is no UI factory
            // to resolve.
            if (reader.UiFactoryPrerequisite == null)
                return ThreadingExtensions.FalseTask;

            return context.PrerequisiteRepository.GetValueAsync(reader.UiFactoryPrerequisite).
                ContinueWith(task =>
                {
                    try
                    {
                        // If the lookup faulted, reading Result throws and the exception goes to
                        // HandleOrRethrow, so the UI factory callback is skipped.
                        _uiFactoryAction(context, component, task.Result);
                    }
                    catch (Exception exception)
                    {
                        context.ExceptionStrategy.HandleOrRethrow(exception);
                    }
                }, context.TaskFactory);
        }

        /// <summary>
        /// Visitor that collects parameter and permission data from the metadata. The command and
        /// UI factory prerequisites it exposes come from the CommandMetadataReader base.
        /// </summary>
        private sealed class MetadataReader
            : CommandMetadataReader
        {
            private BasePrerequisiteExpression _permission = TruePrerequisite.Value;
            private BasePrerequisiteExpression _observablePermission = TruePrerequisite.Value;

            private Type _parameterType;
            private object _parameterValue;

            public BasePrerequisiteExpression Permission => _permission;
            public BasePrerequisiteExpression ObservablePermission => _observablePermission;

            public override void Visit(ParameterTypeMetadata metadata)
            {
                _parameterType = metadata.ParameterType;
            }

            public override void Visit(ParameterValueMetadata metadata)
            {
                _parameterValue = metadata.ParameterValue;
            }

            public override void Visit(PermissionComponentMetadata metadata)
            {
                _permission = metadata.RequiredPrerequisiteExpression;
                _observablePermission = metadata.ObservablePrerequisiteExpression;
            }

            /// <summary>
            /// A value is yielded only when a parameter type was declared: with no type the result
            /// is null even if a value was set. Otherwise an explicit value wins, a value type gets
            /// a fresh default instance, and a reference type gets null.
            /// </summary>
            public object GetParameterValue()
            {
                if (_parameterType == null)
                    return null;

                if (_parameterValue != null)
                    return _parameterValue;

                if (_parameterType.IsValueType)
                    return Activator.CreateInstance(_parameterType);


                return null;
            }
        }
    }
}
