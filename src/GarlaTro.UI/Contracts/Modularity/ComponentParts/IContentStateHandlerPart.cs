/*
 * Exposes a settable state handler for component content.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  public interface IContentStateHandlerPart
  {
    IContentStateHandler StateHandler{ get; set; }
  }
}
