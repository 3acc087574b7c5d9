/*
 * Context given when a component is constructed: its metadata and ordering position, optional
 * correlation, region and component keys, a layout, and inner state as StateData.
 */
namespace GarlaTro.UI.Contracts.Modularity
{
  using BrariVan.Shell.Contracts.Modularity;
  using BrariVan.Shell.Contracts.Modularity.Metadata;
  using BrariVan.Shell.Core.Modularity;
  using GarlaTro.Core.Metadata;
  using GarlaTro.UI.Contracts.StateSerialization;

  public interface IUiConstructorComponentContext
  {
    ComponentMetadata Metadata { get; }
    MetadataOrder Position { get; }
    UiKey? CorrelationId { get; }
    UiKey? RegionKey { get; }
    UiKey? ComponentKey { get; }
    UiComponentLayout Layout { get; }
    StateData InnerState { get; }
  }
}
