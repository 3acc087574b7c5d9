using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentFactories;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using BrariVan.Common;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Shell.Contracts.Modularity.Controllers;
    using BrariVan.Shell.Contracts.Modularity.Metadata;

    /// <summary>
    /// Builds a part of a component in its own subcontext.
    /// </summary>
    internal sealed class UiComponentRegionBuilderDirector : IUiComponentRegionBuilderDirector
    {
        /// <summary>
        /// The <see cref="IInstanceContextFactory"/> factory service.
        /// </summary>
        private readonly IInstanceContextFactory _instanceContextFactory;

        /// <summary>
        /// The task factory for instance contexts.
        /// </summary>
        private readonly TaskFactory _taskFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UiComponentRegionBuilderDirector"/> class.
        /// </summary>
        /// <param name="instanceContextFactory">
        /// The <see cref="IInstanceContextFactory"/> factory service.
        /// </param>
        /// <param name="taskFactory">
        /// The task factory for instance contexts.
        /// </param>
        public UiComponentRegionBuilderDirector(IInstanceContextFactory instanceContextFactory, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
            Guard.ArgumentIsNotNull(instanceContextFactory, nameof(instanceContextFactory));
            _instanceContextFactory = instanceContextFactory;
            _taskFactory = taskFactory;
        }

        /// <inheritdoc />
        public Task<TComponentPart> CreateAsync<TComponentPart>(
            IController controller,
            IUiComponentRegionBuilder<TComponentPart> builder)
        {
            Guard.ArgumentIsNotNull(controller, nameof(controller));
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            // Only a controller that is also an IUiComponent and exposes ComponentMetadata can be
            // built here. The metadata fetched by the second check is what the visitor walks
            // below.
            Guard.ArgumentSatisfies(controller is IUiComponent, nameof(controller));
            Guard.ArgumentSatisfies(((IControllerProvider)controller).TryGetController(out ComponentMetadata controllerMetadata), nameof(controller));

            // The visitor runs before the scope is attached, so every region declared in the
            // metadata is added to the builder ahead of BuildAsync.
            UiComponentPartFactoryMetadataVisitor visitor = new UiComponentPartFactoryMetadataVisitor(builder);
            controllerMetadata.Accept(visitor);

            // passing resolution context to the plugin
            IInstanceContextScope resolutionScope = _instanceContextFactory.CreateResolutionScope();

            // The disposal scope runs on the task factory's scheduler, so disposals of plugin
            // objects happen there and not on the thread that destroys the controller.
            IDisposalContextController disposalScope = _instanceContextFactory.CreateDisposalScope(_taskFactory.Scheduler);

            // dispose plugin' objects when component closes
            IInstanceContextScope disposalResolutionScopes = _instanceContextFactory.Combine(resolutionScope, disposalScope);
            // The combined scope's lifetime is tied to the controller. When the component is
            // destroyed, everything resolved through it is closed asynchronously.
            controller.WhenDestroyed(() => disposalScope.CloseAsync());

            // The scope must be attached before BuildAsync so that the parts the builder creates
            // resolve from it and are disposed with the component.
            builder.WithInstanceScope(disposalResolutionScopes);

            return builder.BuildAsync();
        }

        /// <summary>
        /// Builds an <see cref="IUiComponentRegionBuilder"/> from <see cref="ComponentMetadata"/>.
        /// </summary>
        private sealed class UiComponentPartFactoryMetadataVisitor : BaseShallowMetadataVisitor
        {
            /// <summary>
            /// The <see cref="IUiComponentRegionBuilder"/> parent context. Used to built a component.
            /// </summary>
            private readonly Stack<IUiComponentRegionBuilder> _contexts = new Stack<IUiComponentRegionBuilder>();

            /// <summary>
            /// Initializes a new instance of the <see cref="UiComponentPartFactoryMetadataVisitor"/> class.
            /// </summary>
            /// <param name="context">
            /// The <see cref="IUiComponentRegionBuilder"/> parent context.
            /// </param>
            public UiComponentPartFactoryMetadataVisitor(IUiComponentRegionBuilder context)
            {
                // The root builder stays at the bottom of the stack, so Peek always has a parent
                // while the metadata is walked.
                _contexts.Push(context);
            }

            /// <inheritdoc />
            public override bool VisitEnter(ComponentPartMetadata metadata)
            {
                // Each nested part gets a region under the innermost open region, which mirrors
                // the metadata tree in the builder.
                IUiComponentRegionBuilder result = _contexts.Peek().WithRegion(metadata);
                _contexts.Push(result);

                // Returning true descends into the children of this part. VisitLeave pops this
                // region once they are done, so Enter and Leave must stay paired.
                return true;
            }

            /// <inheritdoc />
            public override void VisitLeave(ComponentPartMetadata metadata)
            {
                // restore parent context
                _contexts.Pop();
            }
        }
    }
}
