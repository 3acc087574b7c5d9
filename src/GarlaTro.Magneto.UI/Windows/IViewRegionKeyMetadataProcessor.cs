/*
 * Reads ComponentMetadata to get a view-region factory key, to test whether the component is
 * dockable, and to produce metadata with docking stripped.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Metadata;

namespace GarlaTro.Magneto.UI.Windows
{
    internal interface IViewRegionKeyMetadataProcessor
    {
        UiKey GetViewRegionFactoryKey(ComponentMetadata componentMetadata);
        ComponentMetadata StripDocking(ComponentMetadata componentMetadata);
        bool IsDockable(ComponentMetadata componentMetadata);
    }
}
