/*
 * A controller whose settable menu is a modifiable content part, with MenuChanged typed on that
 * part.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common;
  using BrariVan.Shell.Contracts.Modularity.Controllers;
  using System;

  public interface IMenuComponentController : IController
  {
    event EventHandler<PropertyChangedEventArgs<IModifiableContentComponentPart>> MenuChanged;

    IModifiableContentComponentPart MenuComponentPart { get; set; }
  }
}
