/*
 * Adds the component's TComponent controller to the container part of the context's region, then
 * returns SucceededStep or FaultedStep so the base builder can run the chosen follow-up step. The
 * lookups run on the builder's task factory. Mapping the add result and unwrapping use the
 * context's scheduler.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public sealed class AddComponentToContainerBuilderStep<TComponent> : BaseComponentPartBuilder
        where TComponent : class
    {
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            return GetTaskFactory(context).StartNew(() =>
            {
                TComponent controller;
                IContainerComponentPart<TComponent> containerPart;
                if (component.TryGetController(out controller) &&
                    context.Region.TryGetController(out containerPart))
                {
                    // A faulted add sets Exception and selects FaultedStep. An add that completes
                    // without an exception selects SucceededStep.
                    return containerPart.Add(controller).ContinueSynchronouslyWith(addTask =>
                        (addTask.Exception == null) ? SucceededStep : FaultedStep,
                            context.TaskFactory.Scheduler);
                }
                // Reached when either lookup fails, so a missing controller or a missing container
                // part ends on FaultedStep.
                return FaultedStep.FromValue();

            }).Unwrap(context.TaskFactory.Scheduler);
        }
    }
}
