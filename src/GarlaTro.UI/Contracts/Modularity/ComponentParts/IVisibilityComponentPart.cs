/*
 * Visibility state with a typed change event; Show and Hide each return a boolean.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common;
  using System;

  public interface IVisibilityComponentPart
  {
    event EventHandler<PropertyChangedEventArgs<bool>> IsVisibleChanged;

    bool IsVisible { get; }

    bool Show();

    bool Hide();
  }
}
