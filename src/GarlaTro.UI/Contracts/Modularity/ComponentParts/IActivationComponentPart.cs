/*
 * Activation state with a typed change event; Activate, BringToFront and ShowInactive each return
 * a boolean.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;
  using BrariVan.Common;

  public interface IActivationComponentPart
  {
    event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged;

    bool IsActive { get; }

    bool Activate();

    bool BringToFront();

    bool ShowInactive();
  }
}
