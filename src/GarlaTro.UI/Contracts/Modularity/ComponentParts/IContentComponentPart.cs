/*
 * A settable content object and the WPF DataTemplate used to display it.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System.Windows;

  public interface IContentComponentPart
  {
    object Content { get; set; }
    DataTemplate ContentTemplate { get; set; }
  }
}
