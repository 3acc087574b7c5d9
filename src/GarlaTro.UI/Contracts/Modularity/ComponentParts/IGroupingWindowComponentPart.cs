namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  /// <summary>
  /// A window part to support Magneto window grouping mechanism.
  /// </summary>
  public interface IGroupingWindowComponentPart
  {
    /// <summary>
    /// Shows the window's grouping state.
    /// </summary>
    bool IsGroupMoving { get; }
    bool IsGrouped { get; }
  }
}
