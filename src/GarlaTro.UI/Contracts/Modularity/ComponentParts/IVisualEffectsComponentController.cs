/*
 * A settable flashing descriptor with a typed change event.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common;
  using System;

  public interface IVisualEffectsComponentController
  {
    FlashingDescriptor FlashingDescriptor { get; set; }
    event EventHandler<PropertyChangedEventArgs<FlashingDescriptor>> FlashingChanged;
  }
}
