/*
 * A settable WPF image icon with a typed change event.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common;
  using System;
  using System.Windows.Media;

  public interface IIconComponentPart
  {
    event EventHandler<PropertyChangedEventArgs<ImageSource>> IconChanged;

    ImageSource Icon { get; set; }
  }
}
