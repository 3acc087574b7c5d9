/*
 * A command menu item for a layout, with extra item actions and an active flag.
 */
namespace GarlaTro.UI.Contracts.Menuitem
{
  using System.Collections.ObjectModel;

  public interface IMagnetoMenuLayoutViewModel : IMagnetoMenuCommandViewModel
  {
    ObservableCollection<IMagnetoMenuItemAction> MenuItemActions { get; }

    bool IsActive { get; }
  }
}
