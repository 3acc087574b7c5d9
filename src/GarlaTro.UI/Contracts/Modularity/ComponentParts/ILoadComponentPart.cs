/*
 * A loaded flag and a Loaded event for a component.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;

  public interface ILoadComponentPart
  {
    event EventHandler Loaded;

    bool IsLoaded { get; }
  }
}
