/*
 * A menu item grouping other items, with a counter held as a string.
 */
namespace GarlaTro.UI.Contracts.Menuitem
{
  using System.Collections.Generic;

  public interface IMagnetoMenuRegionViewModel : IMagnetoMenuItemViewModel
  {
    IEnumerable<IMagnetoMenuItemViewModel> Items { get; }

    string Counter { get; }
  }
}
