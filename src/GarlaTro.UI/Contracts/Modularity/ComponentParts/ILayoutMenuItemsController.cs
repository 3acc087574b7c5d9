namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using GarlaTro.UI.Contracts.Layout;
  using GarlaTro.UI.Contracts.Menuitem;
  using System.Collections.Generic;

  /// <summary>
  /// Provides items to be displayed inside a layout menu.
  /// </summary>
  public interface ILayoutMenuItemsController
  {
    /// <summary>
    /// The menu items, together with a flag that controls whether the menu is visible.
    /// </summary>
    IEnumerable<IMagnetoMenuItemViewModel> LayoutMenuItems { get; }
    bool LayoutMenuVisible { get; }

    /// <summary>
    /// A snapshot of the workspace for the menu.
    /// </summary>
    ILayoutMenuDto WorkspaceMenuState { get; }
  }
}
