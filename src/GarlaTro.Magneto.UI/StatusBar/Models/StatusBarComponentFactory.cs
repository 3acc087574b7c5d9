/*
 * Builds status bar components for the modular UI. The base factory is given three metadata
 * validation rules: region placement, an optional region controller, and the allowed Children and
 * ToolTip metadata. CreateComponentAsync either returns an existing component unchanged or creates
 * a new one and runs a post-create step on it. That step chains a permission builder with a step
 * that adds the component to a container typed for status bar items. A failed step surfaces its
 * own exception rather than the task's AggregateException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ValidationRules;

namespace GarlaTro.Magneto.UI.StatusBar.Models
{
    internal sealed class StatusBarComponentFactory : BaseUiComponentFactory
    {
        private readonly IPostCreateComponentStep _initializeComponentStep;

        public StatusBarComponentFactory()
            : base(CreateRules())
        {
            _initializeComponentStep = CreateInitializationStep();
        }

        protected override Task<IUiComponent> CreateComponentAsync(ComponentContext context)
        {
            if (context.ExistingComponent != null)
            {
                // Reuse is accepted only for a component of this exact type; any other existing
                // component fails the guard.
                Guard.IsTrue(context.ExistingComponent is StatusBarComponent);
                // An existing component is returned without running the initialization step again.
                return context.ExistingComponent.FromValue();
            }

            var component = new StatusBarComponent(context.GetOrCreateComponentKey(), context.RegionKey);
            return _initializeComponentStep.ExecuteAsync(context, component)
                .ContinueSynchronouslyWith(task =>
                {
                    // Task.Exception is an AggregateException; its first inner exception is
                    // rethrown so callers see the step's own exception type.
                    if (task.Exception != null)
                        throw task.Exception.InnerException;

                    return (IUiComponent) component;
                }, context.TaskFactory.Scheduler);
        }

        private static IEnumerable<IMetadataValidationRule> CreateRules()
        {
            return new IMetadataValidationRule[]
            {
                new RegionValidationRule<StatusBarComponent>(),
                new ControllerValidationRule<BrariVan.Shell.Contracts.Modularity.Controllers.IRegionController>(false),
                new MetadataValidationRule(typeof(ChildrenMetadata), typeof(ToolTipMetadata))
            };
        }

        private static IPostCreateComponentStep CreateInitializationStep()
        {
            var permissionStep = PermissionComponentPartBuilder.Create<StatusBarComponent>();
            var addRegionToParentStep = new AddComponentToContainerBuilderStep<IStatusBarItemComponent>();
            // The permission step is passed before the container step, so it comes first in the
            // aggregate.
            return new ContinuousAggregatedComponentPartBuilder(permissionStep, addRegionToParentStep);
        }
    }
}
