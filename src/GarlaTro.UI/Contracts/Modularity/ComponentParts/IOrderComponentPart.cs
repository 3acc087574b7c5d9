/*
 * A settable order value held as a long.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  public interface IOrderComponentPart
  {
    long Order { get; set; }
  }
}
