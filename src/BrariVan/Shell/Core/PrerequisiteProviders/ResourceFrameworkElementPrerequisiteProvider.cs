namespace BrariVan.Shell.Core.PrerequisiteProviders
{
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using BrariVan.Common;

    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// A prerequisite provider for creating a <see cref="FrameworkElement"/> from a given resource key
    /// </summary>
    public sealed class ResourceFrameworkElementPrerequisiteProvider : IKeyedPrerequisiteProvider<object, FrameworkElement>
    {
        private readonly TaskFactory _uiTaskFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceFrameworkElementPrerequisiteProvider"/> class.
        /// </summary>
        /// <param name="uiTaskFactory">
        /// The user interface task factory.
        /// </param>
        public ResourceFrameworkElementPrerequisiteProvider(TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskFactory");
            _uiTaskFactory = uiTaskFactory;
        }

        /// <inheritdoc />
        public Task<FrameworkElement> GetValueAsync(IKeyedPrerequisite<object> prerequisite)
        {
            // The task factory is used because WPF elements must be built on the UI thread.
            return _uiTaskFactory.StartNew(CreateFrameworkElement, prerequisite.Key);
        }

        private static FrameworkElement CreateFrameworkElement(object resourceKey)
        {
            ContentControl element = new ContentControl();
            // A resource reference, not a one-time lookup, so the template follows later changes
            // to the resource and can resolve once the element is in a tree.
            element.SetResourceReference(ContentControl.ContentTemplateProperty, resourceKey);
            // A default Binding passes the inherited DataContext through as the content, so the
            // template renders the element's data context.
            element.SetBinding(ContentControl.ContentProperty, new Binding());

            return element;
        }
    }
}
