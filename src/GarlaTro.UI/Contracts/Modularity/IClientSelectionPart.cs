namespace GarlaTro.UI.Contracts.Modularity
{
  using System;
  using BrariVan.Common;

  /// <summary>
  /// The preferred way to select and deselect a component and to sense its current state.
  /// </summary>
  public interface IClientSelectionPart
  {
    /// <summary>
    /// Pushes the selection state, true when the component is selected.
    /// </summary>
    IObservable<bool> SelectionFeed { get; }
  }
}
