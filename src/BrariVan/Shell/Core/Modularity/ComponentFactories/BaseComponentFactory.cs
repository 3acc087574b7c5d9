/*
 * Builds a UI component in two phases. A derived class creates it synchronously in
 * CreateComponent, then one post-create step runs asynchronously against it before the component
 * is returned. The second constructor takes that step directly, and the first combines a sequence
 * of steps into one builder that it passes on to the second.
 */
using System;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ValidationRules;

namespace BrariVan.Shell.Core.Modularity.ComponentFactories
{
    public abstract class BaseComponentFactory
        : BaseUiComponentFactory
    {
        private readonly IPostCreateComponentStep _postCreateStep;

        protected BaseComponentFactory(
            IEnumerable<IMetadataValidationRule> rules,
            IEnumerable<IPostCreateComponentStep> steps)
            : this(rules, new ContinuousAggregatedComponentPartBuilder(true, steps))
        {
        }

        protected BaseComponentFactory(
            IEnumerable<IMetadataValidationRule> rules,
            IPostCreateComponentStep step)
            : base(rules)
        {
            _postCreateStep = step;
        }

        protected override Task<IUiComponent> CreateComponentAsync(ComponentContext context)
        {
            IUiComponent component = CreateComponent(context);

            Guard.IsNotNull(component);

            // A failure in the step is reported to the context's exception strategy and then
            // rethrown from the continuation, so the returned task faults instead of yielding a
            // half-built component. On success, the same instance created above is returned.
            return _postCreateStep.ExecuteAsync(context, component).ContinueSynchronouslyWith(
                task =>
                {
                    if (task.Exception != null)
                    {
                        context.ExceptionStrategy.HandleError(task.Exception);
                        throw task.Exception;
                    }

                    return component;
                }, context.TaskFactory.Scheduler);
        }

        protected abstract IUiComponent CreateComponent(ComponentContext context);
    }
}
