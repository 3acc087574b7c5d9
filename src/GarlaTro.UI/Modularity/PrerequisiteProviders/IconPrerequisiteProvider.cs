/*
 * Supplies icon images for keyed prerequisites by looking up each key as an ImageSource resource
 * in the resources holder. The lookup is started on the UI scheduler given at construction, so
 * callers on any thread get a task that completes once the UI thread has run it.
 */
using System.Threading.Tasks;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Shell.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts.Prerequisites;

namespace GarlaTro.UI.Modularity.PrerequisiteProviders
{
    [Require]
    internal sealed class IconPrerequisiteProvider : IKeyedPrerequisiteProvider<object, ImageSource>
    {
        private readonly IResourcesHolder _resourcesHolder;
        private readonly TaskFactory _uiTaskFactory;

        public IconPrerequisiteProvider(IResourcesHolder resourcesHolder, TaskScheduler uiScheduler)
        {
            Guard.ArgumentIsNotNull(resourcesHolder, "resourcesHolder");
            Guard.ArgumentIsNotNull(uiScheduler, "uiScheduler");

            _resourcesHolder = resourcesHolder;

            _uiTaskFactory = new TaskFactory(uiScheduler);
        }

        public Task<ImageSource> GetValueAsync(IKeyedPrerequisite<object> prerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            return _uiTaskFactory.StartNew(() => _resourcesHolder.FindResource<ImageSource>(prerequisite.Key));
        }
    }
}
