namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;
  using BrariVan.Shell.Contracts.Modularity;

  /// <summary>
  /// This component part provides a posibility to inject a simple button bar into
  /// the view above the content.
  /// </summary>
  public interface IViewButtonsComponentPart
  {
    /// <summary>
    /// Raised when the button bar has been replaced.
    /// </summary>
    event EventHandler ViewButtonsChanged;

    ViewButtons ViewButtons { get; set; }
  }
}
