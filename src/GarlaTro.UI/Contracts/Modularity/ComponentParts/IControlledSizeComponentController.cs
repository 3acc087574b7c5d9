/*
 * Controls how a component is sized: the sizing mode, whether its size is controlled, and WPF
 * SizeToContent. Each of the three is settable and has its own typed change event, and a separate
 * Resized event is also exposed.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common;
  using BrariVan.Shell.Contracts;
  using BrariVan.Shell.Contracts.Modularity.Controllers;
  using System;
  using System.Windows;

  public interface IControlledSizeComponentController
  {
    event EventHandler<ResizedEventArgs> Resized;
    event EventHandler<PropertyChangedEventArgs<SizingMode>> SizingModeChanged;
    event EventHandler<PropertyChangedEventArgs<bool>> IsSizeControlledChanged;
    event EventHandler<PropertyChangedEventArgs<SizeToContent>> SizeToContentChanged;

    SizingMode SizingMode { get; set; }
    bool IsSizeControlled { get; set; }
    SizeToContent SizeToContent { get; set; }
  }
}
