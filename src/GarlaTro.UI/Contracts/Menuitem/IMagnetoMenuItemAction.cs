namespace GarlaTro.UI.Contracts.Menuitem
{
  using System.Windows.Input;
  using BrariVan.Shell.Contracts.Modularity;

  /// <summary>
  /// This interface represents the button click action
  /// </summary>
  public interface IMagnetoMenuItemAction
  {
    /// <summary>
    /// A button shown on a menu item; the icon and tooltip can be changed at runtime.
    /// </summary>
    object Icon { get; set; }

    string Tooltip { get; set; }

    ICommand Command { get; }

    UiKey ActionKey { get; }
  }
}
