using System;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.Metadata;
using GarlaTro.UI.Modularity.Components;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    ///     Factory for decorating components (content view model and content view) with another view model pair.
    /// </summary>
    public sealed class ContentDecoratorComponentPartBuilder
        : BaseComponentPartBuilder
    {
        private readonly Func<IUiComponent, IContentComponentPart> _contentPartFactory;

        private ContentDecoratorComponentPartBuilder(Func<IUiComponent, IContentComponentPart> contentPartFactory)
        {
            _contentPartFactory = contentPartFactory;

            this.WithUiScheduler();
        }

        /// <summary>
        ///     Create a factory that decorates a component whose creation will happen when <see cref="BaseComponentPartBuilder.ProcessAsync"/>
        ///     method is called.
        /// </summary>
        /// <typeparam name="TComponent">The <see cref="Type"/> of the view object.</typeparam>
        /// <returns>A <see cref="ContentDecoratorComponentPartBuilder"/> object.</returns>
        public static ContentDecoratorComponentPartBuilder Create<TComponent>()
            where TComponent: IContentComponentPart
        {
            // The component itself is cast to the content part, so TComponent must be the runtime
            // type of the component or a type it implements; otherwise the cast throws when the
            // step runs.
            return new ContentDecoratorComponentPartBuilder(component => (TComponent)component);
        }

        /// <summary>
        ///     Create a factory that decorates a view object from the <see cref="IUiComponent.ComponentPart"/> property.
        /// </summary>
        /// <param name="contentPartFactory">The delegate that retrieves the <see cref="IUiComponent.ComponentPart"/></param>
        /// <returns>A <see cref="ContentDecoratorComponentPartBuilder"/> object.</returns>
        public static ContentDecoratorComponentPartBuilder Create(Func<IUiComponent, IContentComponentPart> contentPartFactory)
        {
            contentPartFactory.ArgumentIsNotNull(nameof(contentPartFactory));

            return new ContentDecoratorComponentPartBuilder(contentPartFactory);
        }

        /// <summary>
        ///     When overridden creates a <see cref="Task"/> that should execute some
        ///     post component creation step that may faulted or succeeded with a new
        ///     post component step that may depend on the successful call of the execution
        ///     of <see cref="ProcessAsync"/>.
        /// </summary>
        /// <param name="context">The <see cref="ComponentContext"/> details.</param>
        /// <param name="component">The created <see cref="IUiComponent"/> instance.</param>
        /// <returns>A <see cref="IPostCreateComponentStep"/> object.</returns>
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            var metadataReader = new ComponentContentDecoratorMetadataReader();

            context.Metadata.Accept(metadataReader);

            var taskFactory = GetTaskFactory(context);

            // Without decorator metadata there is nothing to wrap, and the step succeeds without
            // touching the component.
            if (metadataReader.ContentDecoratorFactoryPrerequisite == null)
            {
                return SucceededStep.FromValue<IPostCreateComponentStep>();
            }

            return context.PrerequisiteRepository
                .GetValueAsync(metadataReader.ContentDecoratorFactoryPrerequisite)
                .ContinueWith(contentDecoratorTask =>
                {
                    // The content part is resolved inside the continuation, so a failing cast or
                    // delegate surfaces as a faulted task and not as a synchronous throw from
                    // ProcessAsync.
                    var contentComponentPart = _contentPartFactory(component);

                    return contentDecoratorTask
                        .Result
                        .Create(component, contentComponentPart)
                        .ContinueSynchronouslyWith(t => new { DecoratedPart = t.Result, OriginalPart = contentComponentPart }, context.TaskFactory.Scheduler);
                }, context.TaskFactory)
                .Unwrap(context.TaskFactory.Scheduler)
                .ContinueWith(decoratedContentTask =>
                {
                    // Reading Result rethrows any fault from the prerequisite, the decorator
                    // factory or the part delegate, so all of them end up in the exception
                    // strategy here.
                    try
                    {
                        var originalPart = decoratedContentTask.Result.OriginalPart;
                        var decoratedPart = decoratedContentTask.Result.DecoratedPart;

                        // The decorated content replaces the original, and the template is taken
                        // from the decorated part so the two stay consistent.
                        originalPart.Content = decoratedPart.Content;
                        originalPart.ContentTemplate = GetContentTemplate(decoratedPart);

                        return SucceededStep;
                    }
                    catch (Exception exception)
                    {
                        context.ExceptionStrategy.HandleOrRethrow(exception);

                        return FaultedStep;
                    }
                }, taskFactory);
        }

        private DataTemplate GetContentTemplate(IContentComponentPart decoratedPart)
        {
            // A template is looked up only when the decorated part has none and its content is a
            // non-null, non-UIElement object; an explicit template always wins, and UIElement
            // content is shown as it stands.
            if (decoratedPart.ContentTemplate == null && decoratedPart.Content != null &&
                (decoratedPart.Content is UIElement) == false)
            {
                var contentType = decoratedPart.Content.GetType();

                return ComponentBuilderStepExtensions.GetDataTemplate(contentType);
            }

            return decoratedPart.ContentTemplate;
        }

        private sealed class ComponentContentDecoratorMetadataReader
            : BaseShallowMetadataVisitor
        {
            public Prerequisite<IFactory<IUiComponent, IContentComponentPart, Task<IContentComponentPart>>>
                ContentDecoratorFactoryPrerequisite =>
                _contentDecoratorFactoryPrerequisite;

            private Prerequisite<IFactory<IUiComponent, IContentComponentPart, Task<IContentComponentPart>>> _contentDecoratorFactoryPrerequisite;

            public override void Visit(ContentComponentPartDecoratorMetadata metadata)
            {
                _contentDecoratorFactoryPrerequisite = metadata.Prerequisite;
            }
        }
    }
}
