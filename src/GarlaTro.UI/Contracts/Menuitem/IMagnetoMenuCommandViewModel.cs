/*
 * A menu item that runs a WPF command with a parameter; it is identified by a key and shows
 * shortcut text.
 */
namespace GarlaTro.UI.Contracts.Menuitem
{
  using BrariVan.Shell.Contracts.Modularity;
  using System.Windows.Input;

  public interface IMagnetoMenuCommandViewModel : IMagnetoMenuItemViewModel
  {
    UiKey Key { get; }

    ICommand Command { get; }

    object CommandParameter { get; }

    string Shortcut { get; }
  }
}
