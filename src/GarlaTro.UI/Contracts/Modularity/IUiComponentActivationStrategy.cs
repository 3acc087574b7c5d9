/*
 * Decides from a component context whether activation is needed, returning a boolean.
 */
namespace GarlaTro.UI.Contracts.Modularity
{
  using GarlaTro.UI.Modularity;

  /// <summary>
  /// Needs activation?
  /// </summary>
  public interface IUiComponentActivationStrategy
  {
    bool NeedsActivation(ComponentContext componentContext);
  }
}
