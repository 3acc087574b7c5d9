/*
 * IsApplicable tests component metadata for a given component type, and GetContainerController
 * builds a container controller from an adapter context. MoveComponentToContainer places an
 * existing component, along with its metadata, into the region identified by key and returns that
 * region's container.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Core.Modularity.Controllers;
using System.Threading.Tasks;

namespace GarlaTro.UI.Modularity.RegionAdapters
{
    /// <summary>
    /// Represents logic for getting container controller for region and for 
    /// moving components between regions.
    /// </summary>
    public interface IUiRegionAdapter
    {
        bool IsApplicable<TComponent>(ComponentMetadata regionKey) where TComponent : IUiComponent;

        Task<IContainerController<TComponent>> GetContainerController<TComponent>(IUiRegionAdapterContext context) where TComponent : IUiComponent;

        Task<IContainerController<TComponent>> MoveComponentToContainer<TComponent>(UiKey regionKey, TComponent component, ComponentMetadata componentMetadata) where TComponent : IUiComponent;
    }
}
