/*
 * A content part that also raises typed change events for its content and for its template.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common;
  using System;
  using System.Windows;

  public interface IModifiableContentComponentPart : IContentComponentPart
  {
    event EventHandler<PropertyChangedEventArgs<object>> ContentChanged;
    event EventHandler<PropertyChangedEventArgs<DataTemplate>> ContentTemplateChanged;
  }
}
