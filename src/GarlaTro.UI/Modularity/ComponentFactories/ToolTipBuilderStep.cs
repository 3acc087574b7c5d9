/*
 * Runs after a component is created and, when the component's metadata carries tooltip metadata,
 * builds a tooltip object and passes it to a caller-supplied action. A private visitor walks the
 * context metadata once to collect the tooltip prerequisite and the parameter type and value.
 * Without a prerequisite the step completes at once. Otherwise the prerequisite is resolved from
 * the context's repository, the resolved factory creates the tooltip, and the stored action runs
 * on the context's task factory. Failures at each stage are passed to the context's exception
 * strategy.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using System;
using System.Threading.Tasks;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Modularity;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    /// Defines a component step that builds a tooltip for an associated component.
    /// </summary>
    public sealed class ToolTipBuilderStep
        : IPostCreateComponentStep
    {
        private readonly Func<ComponentContext, IUiComponent, object, Task> _buildAction;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolTipBuilderStep"/> class with the specified action.
        /// </summary>
        /// <param name="buildAction">Raised to build the tooltip for the specified component.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="buildAction"/> is null.
        /// </exception>
        public ToolTipBuilderStep(Action<ComponentContext, IUiComponent, object> buildAction)
        {
            Guard.ArgumentIsNotNull(buildAction, nameof(buildAction));

            // The synchronous action is wrapped so it returns ThreadingExtensions.TrueTask after
            // running, which lets the continuation chain below treat it like an asynchronous step.
            _buildAction = (context, component, tooltip) =>
            {
                buildAction(context, component, tooltip);
                return ThreadingExtensions.TrueTask;
            };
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

            return BuildTooltipAsync(context, component);
        }

        /// <summary>
        /// Without a tooltip prerequisite there is nothing to resolve, so the step ends with a
        /// completed task and the build action is never called.
        /// </summary>
        private Task BuildTooltipAsync(ComponentContext context, IUiComponent component)
        {
            var visitor = new MetadataVisitor();
            context.Metadata.Accept(visitor);

            if (visitor.Prerequisite is null)
            {
                return ThreadingExtensions.TrueTask;
            }

            return BuildTooltipAsync(context, component, visitor);
        }
        private Task BuildTooltipAsync(ComponentContext context, IUiComponent component, MetadataVisitor reader)
        {
            // The continuation returns a task of its own, and Unwrap flattens it so callers see
            // the build action finish rather than only the prerequisite lookup.
            return context.PrerequisiteRepository.GetValueAsync(reader.Prerequisite)
                .ContinueWith(task =>
                {
                    try
                    {
                        // A cancelled lookup has no Exception, so only a fault reaches the
                        // exception strategy; in both cases no tooltip is built and the step still
                        // completes.
                        if (task.IsFaulted || task.IsCanceled)
                        {
                            if (!(task.Exception is null))
                            {
                                context.ExceptionStrategy.HandleOrRethrow(task.Exception);
                            }
                        }
                        else
                        {
                            var tooltip = task.Result.Create(component, reader.GetParameterValue());
                            return _buildAction(context, component, tooltip)
                                .ContinueWith(buildTask =>
                                {
                                    // A fault in the build action is passed to the strategy inside
                                    // this continuation, so the returned task faults only if that
                                    // call throws.
                                    if (!(buildTask.Exception is null))
                                    {
                                        context.ExceptionStrategy.HandleOrRethrow(buildTask.Exception);
                                    }
                                }, context.TaskFactory);
                        }
                    }
                    catch (Exception ex)
                    {
                        context.ExceptionStrategy.HandleOrRethrow(ex);
                    }

                    return ThreadingExtensions.TrueTask;
                }, context.TaskFactory)
                .Unwrap(context.TaskFactory.Scheduler);
        }

        /// <summary>
        /// Each Visit overwrites its field, so if the same metadata kind appears more than once,
        /// the last one seen wins.
        /// </summary>
        private sealed class MetadataVisitor : BaseShallowMetadataVisitor
        {
            private Type _parameterType;
            private object _parameterValue;
            private Prerequisite<IFactory<IController, object, object>> _prerequisite;

            public Prerequisite<IFactory<IController, object, object>> Prerequisite
            {
                get { return _prerequisite; }
            }

            public override void Visit(ToolTipMetadata metadata)
            {
                _prerequisite = metadata.Prerequisite;
            }
            public override void Visit(ParameterTypeMetadata metadata)
            {
                _parameterType = metadata.ParameterType;
            }
            public override void Visit(ParameterValueMetadata metadata)
            {
                _parameterValue = metadata.ParameterValue;
            }

            /// <summary>
            /// With no parameter type the result is null even if a value was visited, and an
            /// explicit value wins over a default. For example, a parameter type of int with no
            /// value yields 0, while string with no value yields null.
            /// </summary>
            public object GetParameterValue()
            {
                if (_parameterType is null)
                {
                    return null;
                }

                if (!(_parameterValue is null))
                {
                    return _parameterValue;
                }

                if (_parameterType.IsValueType)
                {
                    return Activator.CreateInstance(_parameterType);
                }

                return null;
            }
        }
    }
}
