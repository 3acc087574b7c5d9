/*
 * A favorite toggle for a menu entry: an action key, a command, and a writable favorite flag.
 */
namespace GarlaTro.UI.Contracts.Menuitem
{
  using System.Windows.Input;
  using BrariVan.Shell.Contracts.Modularity;

  public interface IMagnetoMenuFavoritesToggleAction
  {
    UiKey ActionKey { get; }

    ICommand Command { get; }

    bool IsFavorite { get; set; }
  }
}
