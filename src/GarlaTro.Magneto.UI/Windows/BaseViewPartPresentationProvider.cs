using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ViewParts;

namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// Reads the view part tree of a component (with the component's own metadata) from the
    /// repository and lets the derived provider present it as a content part.
    /// </summary>
    internal abstract class BaseViewPartPresentationProvider : IViewPartPresentationProvider
    {
        private readonly IViewPartRepository _repository;
        private readonly TaskFactory _taskFactory;

        protected BaseViewPartPresentationProvider(IViewPartRepository repository, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(repository, "repository");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
            _repository = repository;
            _taskFactory = taskFactory;
        }

        public Task<IContentComponentPart> GetAsync(IUiComponent component, TaskFactory uiTaskFactory)
        {
            ComponentMetadata metadata;
            component.TryGetController(out metadata);
            return _repository.GetPartsAsync(component, metadata)
                .ContinueWith(task => GetContentComponentPart(task.Result, uiTaskFactory), _taskFactory);
        }

        protected abstract IContentComponentPart GetContentComponentPart(IViewPart viewPart, TaskFactory uiTaskFactory);
    }
}
