/*
 * Sets a content size and raises a Size-typed change event.
 */
namespace GarlaTro.UI.Contracts.Modularity
{
  using System;
  using System.Windows;
  using BrariVan.Common;

  public interface IContentSizeComponentController
  {
    event EventHandler<PropertyChangedEventArgs<Size>> ContentSizeChanged;

    void SetContentSize(Size size);
  }
}
