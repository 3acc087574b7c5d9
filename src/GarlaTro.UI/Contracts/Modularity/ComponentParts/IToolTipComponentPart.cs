/*
 * A settable tooltip object and its WPF template.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System.Windows;

  public interface IToolTipComponentPart
  {
    object ToolTip { get; set; }
    DataTemplate ToolTipTemplate { get; set; }
  }
}
