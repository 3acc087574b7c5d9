/*
 * A menu separator that may act as a header.
 */
namespace GarlaTro.UI.Contracts.Menuitem
{
  public interface IMagnetoMenuSeparatorViewModel : IMagnetoMenuItemViewModel
  {
    bool IsHeader { get; }
  }
}
