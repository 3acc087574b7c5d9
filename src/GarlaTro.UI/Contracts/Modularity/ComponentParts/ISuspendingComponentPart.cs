/*
 * A suspended flag with a typed change event, read-only through this interface.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Common;
  using System;

  public interface ISuspendingComponentPart
  {
    event EventHandler<PropertyChangedEventArgs<bool>> IsSuspendedChanged;

    bool IsSuspended { get; }
  }
}
