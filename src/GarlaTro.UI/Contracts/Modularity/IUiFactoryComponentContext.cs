/*
 * Context given to a factory: optional correlation, region and component keys, and inner state
 * held as a serialized string rather than as StateData.
 */
namespace GarlaTro.UI.Contracts.Modularity
{
  using GarlaTro.Core.Metadata;
  using GarlaTro.UI.Contracts.StateSerialization;
  using BrariVan.Shell.Contracts.Modularity;

  public interface IUiFactoryComponentContext
  {
    UiKey? CorrelationId { get; }
    UiKey? RegionKey { get; }
    UiKey? ComponentKey { get; }
    string SerializedInnerState { get; }
  }
}
