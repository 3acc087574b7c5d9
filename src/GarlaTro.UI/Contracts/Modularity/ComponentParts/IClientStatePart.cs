/*
 * Reports single-component and title-override flags and raises an argument-less ClientStateChanged
 * event.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;

  public interface IClientStatePart
  {
    bool IsSingleComponent { get; }

    bool IsTitleOverriden { get; }

    event Action ClientStateChanged;
  }
}
