namespace GarlaTro.UI.Contracts.Flyout
{
  using System.Collections.Generic;

  /// <summary>
  /// This interface simplifies the usage of flyout content elements
  /// </summary>
  public interface IFlyoutContentModel
  {
    /// <summary>
    /// Lets callers describe user choice content without building a view model.
    /// </summary>
    string ActionText { get; }
    string Description { get; }
    IEnumerable<IFlyoutAction> Actions { get; }
    IFlyoutContent Content { get; }
  }
}
