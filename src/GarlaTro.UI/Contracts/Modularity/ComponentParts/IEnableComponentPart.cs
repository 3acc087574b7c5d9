/*
 * A settable enabled flag for a component part.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  public interface IEnableComponentPart
  {
    bool IsEnabled { get; set; }
  }
}
