/*
 * Base menu item view model that notifies changes and is disposable. It raises visibility and
 * destroyed events and holds a title, subtitle, tooltip, an icon with an opacity mask, and a free
 * tag. NextInList points to another item.
 */
namespace GarlaTro.UI.Contracts.Menuitem
{
  using System;
  using System.ComponentModel;
  using System.Windows.Media;

  public interface IMagnetoMenuItemViewModel : INotifyPropertyChanged, IDisposable
  {
    event EventHandler IsVisibleChanged;
    event EventHandler Destroyed;

    bool IsVisible { get; }
    string Title { get; }
    string SubTitle { get; }
    object ToolTip { get; }
    object Icon { get; }
    Brush IconOpacityMask { get; }
    IMagnetoMenuItemViewModel NextInList { get; set; }

    object Tag { get; set; }
  }
}
