/*
 * A settable title string with a typed change event.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common;
  using System;

  public interface ITitleComponentPart
  {
    event EventHandler<PropertyChangedEventArgs<string>> TitleChanged;

    string Title { get; set; }
  }
}
