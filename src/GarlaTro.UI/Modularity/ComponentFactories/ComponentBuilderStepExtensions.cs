using BrariVan.Common;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using IUiComponent = BrariVan.Shell.Core.Modularity.IUiComponent;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public static class ComponentBuilderStepExtensions
    {
        /// <summary>
        /// Makes the builder's continuations run on the UI task factory. This is needed when
        /// callbacks touch WPF objects.
        /// </summary>
        public static TBuilder WithUiScheduler<TBuilder>(this TBuilder builder) where TBuilder : BaseComponentPartBuilder
        {
            Guard.ArgumentIsNotNull(builder, nameof(builder));
            builder.SetTaskFactory(context => context.UiTaskFactory);
            return builder;
        }

        /// <summary>
        /// Unlike the scheduler method, this does not check the builder for null. A null builder
        /// fails with a NullReferenceException on the next line.
        /// </summary>
        public static TBuilder WithSucceededStep<TBuilder>(this TBuilder builder, IPostCreateComponentStep step)
            where TBuilder : BaseComponentPartBuilder

        {
            Guard.ArgumentIsNotNull(step, nameof(step));
            builder.SetSucceededStep(step);
            return builder;
        }

        public static TBuilder WithFaultedStep<TBuilder>(this TBuilder builder, IPostCreateComponentStep step)
            where TBuilder : BaseComponentPartBuilder
        {
            Guard.ArgumentIsNotNull(step, nameof(step));
            builder.SetFaultedStep(step);
            return builder;
        }


        #region DataTemplates

        public static DataTemplate GetDataTemplate(object dataTemplateResourceKey)
        {
            Guard.ArgumentIsNotNull(dataTemplateResourceKey, nameof(dataTemplateResourceKey));
            // Templates are cached per resource key for the life of the process. Under contention
            // CreateDataTemplate may run more than once, but only one result is kept.
            return DataTemplates.GetOrAdd(dataTemplateResourceKey, CreateDataTemplate);
        }

        public static DataTemplate GetDataTemplate(Type contentType)
        {
            Guard.ArgumentIsNotNull(contentType, nameof(contentType));
            // A ComponentResourceKey uses the content type as both its type and its id, so each
            // type maps to exactly one cache entry.
            return GetDataTemplate(new ComponentResourceKey(contentType, contentType));
        }

        private static readonly ConcurrentDictionary<Object, DataTemplate> DataTemplates =
            new ConcurrentDictionary<Object, DataTemplate>();

        private static DataTemplate CreateDataTemplate(Object resourcesKey)
            /* Since the content for these are dynamically generated, it means that the lifetime of the content
             * is the same as that of this ContentControl. In that case it's not necessary to make Controls restore their
             * inheritance context. Therefore we must use ContentPresenter. And if we want to customize the 
             * ContentPresenter's control/data template properties, then the only way to achieve that is to nest
             * the ContentPresenter alone in a DataTemplate then assign that DataTemplate to the parent Control's
             * data/control template property.
             */
        {
            var contentPresenterFactory = new FrameworkElementFactory(typeof(ContentPresenter));
            contentPresenterFactory.SetValue(UIElement.FocusableProperty, false);
            // A resource reference is resolved where the presenter sits in the visual tree, so the
            // same cached template picks up whatever template the surrounding resources provide.
            contentPresenterFactory.SetResourceReference(ContentPresenter.ContentTemplateProperty, resourcesKey);
            var dt = new DataTemplate {VisualTree = contentPresenterFactory};
            // Sealing makes the template immutable, which is required before one instance can be
            // shared across threads and controls.
            dt.Seal();
            return dt;
        }

        #endregion
    }
}
