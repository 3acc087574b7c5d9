/*
 * Size, minimum size and maximum size, each as a settable width and height pair. Each pair has its
 * own Size-typed change event.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common;
  using System;
  using System.Windows;

  public interface ISizeComponentController
  {
    event EventHandler<PropertyChangedEventArgs<Size>> SizeChanged;
    event EventHandler<PropertyChangedEventArgs<Size>> MinSizeChanged;
    event EventHandler<PropertyChangedEventArgs<Size>> MaxSizeChanged;

    double Width { get; set; }
    double Height { get; set; }

    double MaxWidth { get; set; }
    double MaxHeight { get; set; }

    double MinWidth { get; set; }
    double MinHeight { get; set; }
  }
}
