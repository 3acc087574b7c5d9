/*
 * Creates UI components either from metadata and a position or from a prepared context descriptor.
 * Depending on the overload it returns the new component's key, the component itself when a layout
 * is supplied, or a controller of a requested reference type. CreateFactory returns a factory for
 * later creation instead of creating anything.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using System.Threading.Tasks;
using GarlaTro.Core.Metadata;
using GarlaTro.UI.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Modularity
{
    public interface IUiConstructor
    {
        Task<UiKey> CreateComponentAsync(ComponentMetadata metadata, MetadataOrder position);
        /// <summary>
        /// Unlike the other non-generic overloads, this one returns the component rather than its
        /// key.
        /// </summary>
        Task<IUiComponent> CreateComponentAsync(ComponentMetadata metadata, MetadataOrder position, UiComponentLayout componentLayout);

        Task<UiKey> CreateComponentAsync(IUiConstructorComponentContext descriptor);

        Task<TController> CreateComponentAsync<TController>(ComponentMetadata metadata, MetadataOrder position) where TController : class;
        Task<TController> CreateComponentAsync<TController>(ComponentMetadata metadata, MetadataOrder position, UiComponentLayout componentLayout) where TController : class;
        Task<TController> CreateComponentAsync<TController>(IUiConstructorComponentContext descriptor) where TController : class;

        IUiFactory<IController> CreateFactory(ComponentMetadata metadata, MetadataOrder position);
    }
}
