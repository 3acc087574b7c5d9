/*
 * Builds status bar item components: metadata is checked against rules requiring a
 * StatusBarComponent region, an IViewController and only size, content and view metadata, then a
 * component is reused or created and run through post-create steps. The default chain builds the
 * permission part, then the observable permission, then the permission-driven visibility part
 * together with the content part and its template, alongside a step that registers the item in the
 * container as IStatusBarItemComponent. Creation completes only once that chain does.
 */
using System;
using System.Collections.Generic;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ValidationRules;
using GarlaTro.Contracts.Builders;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.UI.StatusBar.Models
{
    internal sealed class StatusBarItemComponentFactory : BaseUiComponentFactory
    {
        private readonly IPostCreateComponentStep _initializeComponentStep;

        #region Construction

        /// <summary>
        /// Builds the default initialization chain; the other constructor accepts a different step
        /// and rejects null.
        /// </summary>
        [RegistrationConstructor]
        public StatusBarItemComponentFactory() : this(CreateInitializationStep())
        {
        }

        public StatusBarItemComponentFactory(IPostCreateComponentStep initializationStep)
            : base(CreateRules())
        {
            Guard.ArgumentIsNotNull(initializationStep, "initializationStep");
            _initializeComponentStep = initializationStep;
        }

        #endregion Construction

        #region BaseUiComponentFactory

        protected override Task<IUiComponent> CreateComponentAsync(ComponentContext context)
        {
            // An existing component is returned as is, without rereading style or rerunning the
            // initialization steps, and it must already be a StatusBarItemComponent.
            if (context.ExistingComponent != null)
            {
                Guard.IsTrue(context.ExistingComponent is StatusBarItemComponent);
                return context.ExistingComponent.FromValue();
            }

            // The visitor keeps the RegionStyle from component style metadata; with none present
            // the style stays at its default, and with several the last one visited wins.
            var styleReader = new StyleReader();
            context.Metadata.Accept(styleReader);


            var component = new StatusBarItemComponent(context.GetOrCreateComponentKey(), context.RegionKey)
            {
                Order = context.Position,
                Style = styleReader.Style
            };

            // The component is handed back only after the initialization chain finishes, with the
            // continuation running on the context's scheduler.
            return _initializeComponentStep.ExecuteAsync(context, component)
                .ContinueSynchronouslyWith(task =>
                {
                    // A failed step surfaces as its inner exception rather than the wrapping
                    // AggregateException.
                    if (task.Exception != null) throw task.Exception.InnerException;

                    return (IUiComponent)component;
                }, context.TaskFactory.Scheduler);
        }

        private static IEnumerable<IMetadataValidationRule> CreateRules()
        {
            return new IMetadataValidationRule[]
            {
                new RegionValidationRule<StatusBarComponent>(),
                new ControllerValidationRule<IViewController>(),
                new MetadataValidationRule(typeof(SizeMetadata), typeof(ContentMetadata), typeof(ViewComponentMetadata))
            };
        }

        private static IPostCreateComponentStep CreateInitializationStep()
        {
            var visibilityComponentStep = ContentTemplateComponentPartBuilder.Create<StatusBarItemComponent>();
            var viewComponentStep = ContentComponentPartBuilder.Create<StatusBarItemComponent>()
                .WithSucceededStep(visibilityComponentStep);

            var statusBarItemOptionsStep = new PostCreateComponentStep(CreateVisibilityPart);
            var observablePermissionCreationStep = ObservablePermissionComponentBuilderStep
                .Create<StatusBarItemComponent>()
                .WithSucceededStep(
                    new ContinuousAggregatedComponentPartBuilder(statusBarItemOptionsStep, viewComponentStep));

            var permissionComponentStep = PermissionComponentPartBuilder.Create<StatusBarItemComponent>()
                .WithSucceededStep(observablePermissionCreationStep);

            IPostCreateComponentStep registerInContainerStep = new AddComponentToContainerBuilderStep<IStatusBarItemComponent>();

            return new ContinuousAggregatedComponentPartBuilder(permissionComponentStep, registerInContainerStep);
        }

        /// <summary>
        /// Must run after the observable permission step because it reads ObservablePermission;
        /// visibility follows the item's availability combined with that permission, applied
        /// through a decorator around a plain visibility part.
        /// </summary>
        private static void CreateVisibilityPart(IUiComponent component)
        {
            var statusBarItemComponent = (StatusBarItemComponent)component;
            var visibilityComponentPart = new VisibilityComponentPart();
            var observable = ComponentPartsHelper.Combine(statusBarItemComponent.Availability, statusBarItemComponent.ObservablePermission);
            var permissionPart = new PermissionVisibilityComponentPartDecorator(visibilityComponentPart, observable);
            statusBarItemComponent.InternalVisibilityPart = permissionPart;
        }
        #endregion BaseUiComponentFactory

        private sealed class StyleReader : BaseShallowMetadataVisitor
        {
            public RegionStyle Style { get; private set; }

            public override void Visit<T>(ComponentStyleMetadata<T> metadata)
            {
                // Only style metadata whose type argument is RegionStyle is taken; the cast goes
                // through object because an unconstrained T cannot be converted to RegionStyle
                // directly.
                if (typeof(T) == typeof(RegionStyle)) Style = (RegionStyle)(object)metadata.Style;
            }
        }
    }
}
