namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;
  using System.ComponentModel;

  /// <summary>
  /// Controls closing of a component, including cancellation through Closing.
  /// </summary>
  public interface ICloseComponentPart
  {
    event CancelEventHandler Closing;
    event EventHandler CanBeClosedChanged;
    event EventHandler Closed;

    /// <summary>
    /// if true the window can be closed via window button "X" (and other platform conventions).
    /// </summary>
    bool CanBeClosed { get; set; }

    /// <summary>
    /// Returns false when the close did not happen, for example after a Closing handler cancelled
    /// it.
    /// </summary>
    bool Close();
  }
}
