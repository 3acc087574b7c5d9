namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System;

  /// <summary>
  /// Provides a simple pattern to react to comopnent maximization.
  /// </summary>
  public interface IMaximizedWindowComponentPart
  {
    event EventHandler ShowMaximizedChanged;
    /// <summary>
    /// Null means no preference.
    /// </summary>
    bool? ShowMaximized { get; set; }
  }
}
