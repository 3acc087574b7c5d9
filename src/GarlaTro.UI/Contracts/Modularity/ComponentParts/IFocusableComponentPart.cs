/*
 * Reports focus and requests it; MoveFocus returns a boolean.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  public interface IFocusableComponentPart
  {
    bool IsFocused { get; }

    bool MoveFocus();
  }
}
