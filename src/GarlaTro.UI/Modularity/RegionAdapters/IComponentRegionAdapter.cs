/*
 * Adapts a region controller to a container of components. IsApplicable checks whether the adapter
 * handles a region for a component type, and GetContainerController yields the container for the
 * new region, given the old container, the repository and the constructor.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;

namespace GarlaTro.UI.Modularity.RegionAdapters
{
    public interface IComponentRegionAdapter
    {
        bool IsApplicable<TComponent>(IUiRepository repository, IController region) where TComponent : IUiComponent;

        Task<IContainerController<TComponent>> GetContainerController<TComponent>(IUiRegionAdapterContext context, IUiRepository repository, IUiConstructor constructor, IController newRegion, IContainerController<TComponent> oldRegion) where TComponent : IUiComponent;
    }
}
