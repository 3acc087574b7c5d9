/*
 * A command menu item for a window, with extra item actions, a favorite toggle and an active flag.
 */
namespace GarlaTro.UI.Contracts.Menuitem
{
  using System.Collections.ObjectModel;

  public interface IMagnetoMenuWindowViewModel : IMagnetoMenuCommandViewModel
  {
    ObservableCollection<IMagnetoMenuItemAction> MenuItemActions { get; }
    IMagnetoMenuFavoritesToggleAction FavoriteAction { get; }
    bool IsActive { get; }
  }
}
