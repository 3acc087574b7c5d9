using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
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
    ///     Factory for creating <see cref="ContentControl"/> that has a content template.
    /// </summary>
    public sealed class ContentTemplateComponentPartBuilder
        : BaseComponentPartBuilder
    {
        private readonly Func<IUiComponent, IContentComponentPart> _contentPartFactory;

        private ContentTemplateComponentPartBuilder(Func<IUiComponent, IContentComponentPart> contentPartFactory)
        {
            _contentPartFactory = contentPartFactory;

            // Templates and content presenters are WPF objects, so every continuation of this
            // builder runs on the UI scheduler.
            SetTaskFactory(context => context.UiTaskFactory);
        }

        /// <summary>
        ///     Create a factory that finds the instance from <see cref="IUiComponent.ComponentPart"/> property and
        ///     sets its content template.
        /// </summary>
        /// <typeparam name="TComponent">The <see cref="Type"/> of the view object.</typeparam>
        /// <returns>A <see cref="ContentTemplateComponentPartBuilder"/> object.</returns>
        public static ContentTemplateComponentPartBuilder Create<TComponent>()
            where TComponent : IContentComponentPart
        {
            return new ContentTemplateComponentPartBuilder(component => (TComponent)component);
        }

        /// <summary>
        ///     Create a factory that retrieves a content view instance from the <paramref name="contentPartFactory"/> and
        ///     sets its content template with it.
        /// </summary>
        /// <param name="contentPartFactory">
        ///     The delegate that retrieves the <see cref="IUiComponent.ComponentPart"/> to set the
        ///     view.
        /// </param>
        /// <returns>A <see cref="ContentTemplateComponentPartBuilder"/> object.</returns>
        public static ContentTemplateComponentPartBuilder Create(Func<IUiComponent, IContentComponentPart> contentPartFactory)
        {
            contentPartFactory.ArgumentIsNotNull(nameof(contentPartFactory));

            return new ContentTemplateComponentPartBuilder(contentPartFactory);
        }

        /// <summary>
        /// When overridden creates a <see cref="Task"/> that should execute some
        /// post component creation step that may faulted or succeeded with a new
        /// post component step that may depend on the successful call of the
        /// execution of <see cref="BaseComponentPartBuilder.ProcessAsync"/>.
        /// </summary>
        /// <param name="context">The <see cref="ComponentContext"/> details.</param>
        /// <param name="component">The created <see cref="IUiComponent"/> instance.</param>
        /// <returns>A <see cref="IPostCreateComponentStep"/> object.</returns>
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            var metadataReader = new ComponentContentViewMetadataReader();

            context.Metadata.Accept(metadataReader);

            var taskFactory = GetTaskFactory(context);

            if (metadataReader.ContentViewPrerequisite == null)
            {
                // Without a content view prerequisite, only an implicit template is derived from
                // the existing content.
                return taskFactory.StartNew(() => ProcessWithoutContentViewPrerequisite(component));
            }

            return context.PrerequisiteRepository.GetValueAsync(metadataReader.ContentViewPrerequisite)
                          .ContinueWith(contentTask =>
                          {
                              try
                              {
                                  // The parameter is read after the prerequisite resolves; the
                                  // metadata reader has already captured every value during
                                  // Accept.
                                  return ProcessSucceeded(component, contentTask.Result, metadataReader.GetParameterValue());
                              }
                              catch (Exception exception)
                              {
                                  context.ExceptionStrategy.HandleOrRethrow(exception);

                                  return FaultedStep;
                              }
                          }, taskFactory);
        }

        private IPostCreateComponentStep ProcessWithoutContentViewPrerequisite(IUiComponent component)
        {
            var contentComponent = _contentPartFactory(component);

            // UIElement content renders by itself and null content has nothing to template, so
            // both keep their current template.
            if (contentComponent.Content != null &&
                (contentComponent.Content is UIElement) == false)
            {
                var contentType = contentComponent.Content.GetType();

                contentComponent.ContentTemplate = ComponentBuilderStepExtensions.GetDataTemplate(contentType);
            }

            return SucceededStep;
        }

        private IPostCreateComponentStep ProcessSucceeded(
            IUiComponent component,
            IFactory<object, FrameworkElement> contentViewFactory,
            object parameter)
        {
            var contentPresenterElement = new FrameworkElementFactory(typeof (ContentPresenter));

            // The presenter is not focusable, so keyboard focus passes straight to the created
            // view and not to the wrapper.
            contentPresenterElement.SetValue(UIElement.FocusableProperty, false);
            // The markup extension is the presenter's content, so the view factory runs each time
            // the template is instantiated and every instantiation gets its own view.
            contentPresenterElement.SetValue(ContentPresenter.ContentProperty, new ContentViewProvider(contentViewFactory, parameter));

            var contentComponent = _contentPartFactory(component);

            contentComponent.ContentTemplate = new DataTemplate
            {
                VisualTree = contentPresenterElement
            };

            // Sealing stops the template from being changed once it has been assigned.
            contentComponent.ContentTemplate.Seal();

            return SucceededStep;
        }

        private sealed class ComponentContentViewMetadataReader
            : BaseShallowMetadataVisitor
        {
            private Type _parameterType;
            private object _parameterValue;

            public Prerequisite<IFactory<object, FrameworkElement>> ContentViewPrerequisite =>
                _contentPrerequisite;

            private Prerequisite<IFactory<object, FrameworkElement>> _contentPrerequisite;

            public override void Visit(ContentViewMetadata metadata)
            {
                _contentPrerequisite = metadata.Prerequisite;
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
            /// Rule: no parameter type gives null; an explicit value wins; a value type with no
            /// value gets its default, for example 0 for int; a reference type with no value gives
            /// null.
            /// </summary>
            public object GetParameterValue()
            {
                // If we have no parameter type then there is no parameter value.
                if (_parameterType == null)
                {
                    return null;
                }
          
                // If we have parameter value then we return it.
                if (_parameterValue != null)
                {
                    return _parameterValue;
                }

                // If the parameter type is a value type then we should create an instance.
                if (_parameterType.IsValueType)
                {
                    return Activator.CreateInstance(_parameterType);
                }

                // If we cannot find a value then return null as there is nothing to do.
                return null;
            }
        }

        private sealed class ContentViewProvider
            : MarkupExtension
        {
            private readonly IFactory<object, FrameworkElement> _contentViewFactory;
            private readonly object _parameter;

            public ContentViewProvider(IFactory<object, FrameworkElement> contentViewFactory, object parameter)
            {
                _contentViewFactory = contentViewFactory;
                _parameter = parameter;
            }
            /// <summary>
            /// Called when WPF applies the template, which happens on the UI thread and once per
            /// instantiation.
            /// </summary>
            public override object ProvideValue(IServiceProvider serviceProvider)
            {
                return _contentViewFactory.Create(_parameter);
            }
        }
    }
}
