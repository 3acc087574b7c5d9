/*
 * Context handed to an IUiComponentHandler: it identifies the component and its correlation, says
 * whether the component is new or restored from a layout, and exposes repository, metadata,
 * component and region. The three Try methods follow the Try pattern, giving a typed content,
 * parameter or controller through an out argument and a bool result.
 */
namespace BrariVan.Shell.Contracts.Modularity {
  using BrariVan.Shell.Contracts.Modularity.Metadata;
  using BrariVan.Shell.Core.Modularity;
  using GarlaTro.UI.Modularity;

  public interface IUiComponentHandlerContext {
    UiKey CorrelationId { get; }
    UiKey ComponentKey { get; }
    bool IsNewComponent { get; }
    bool IsRestoredFromLayout { get; }

    IUiRepository Repository { get; }
    ComponentMetadata Metadata { get; }

    IUiComponent Component { get; }
    IUiComponent Region { get; }

    bool TryGetContent<TContent>(out TContent content) where TContent : class;
    bool TryGetParameter<TParameter>(out TParameter parameter);
    bool TryGetController<TController>(out TController controller) where TController : class;
  }
}
