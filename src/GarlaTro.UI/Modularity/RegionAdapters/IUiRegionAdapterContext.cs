/*
 * Carries what a region adapter needs: the correlation key, the component metadata, and whether
 * the component was restored from saved layout.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;

namespace GarlaTro.UI.Modularity.RegionAdapters
{
    public interface IUiRegionAdapterContext
    {
        UiKey CorrelationId { get; }
        ComponentMetadata Metadata { get; }
        bool IsRestoredFromLayout { get; }
    }
}
