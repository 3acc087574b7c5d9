/*
 * Holds the host area key and raises an event carrying a key when it changes.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using BrariVan.Shell.Contracts.Modularity;
  using System;

  public interface IHostDescriptionPart
  {
    UiKey HostAreaId { get; }
    event Action<UiKey> HostAreaIdChanged;
  }
}
