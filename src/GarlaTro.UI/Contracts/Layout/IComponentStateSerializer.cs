namespace GarlaTro.UI.Contracts.Layout
{
  using BrariVan.Shell.Core.Modularity;
  using System.Threading.Tasks;

  /// <summary>
  /// This interface provides a mechanism to manage the state of a single UI component.
  /// </summary>
  /// <typeparam name="TContent">The UI content type used by the UI component.</typeparam>
  /// <typeparam name="TState">The type of the component state managed by this interface.</typeparam>
  public interface IComponentStateSerializer<TContent, TState>
  {
    /// <summary>
    /// Rebuilds a component's content from a saved state.
    /// </summary>
    Task<TContent> LoadAsync(IUiComponent component, TState componentState);

    /// <summary>
    /// Returns the state wrapped in a Container, which allows a state to be reported as absent.
    /// </summary>
    Task<BrariVan.Common.Container<TState>> SaveAsync(IUiComponent component, TContent content);
  }
}
