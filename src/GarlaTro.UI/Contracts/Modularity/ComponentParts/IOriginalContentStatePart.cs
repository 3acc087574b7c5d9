/*
 * Exposes the content's original state as read-only StateData.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using GarlaTro.UI.Contracts.StateSerialization;

  public interface IOriginalContentStatePart
  {
    StateData OriginalContentState { get; }
  }
}
