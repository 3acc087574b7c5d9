namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  using System.Threading.Tasks;
  using System.Windows;

  /// <summary>
  /// Provides information about the host area in which our component
  /// got published. The size refers to a whole UI component (not just
  /// the content).
  /// </summary>
  public interface IHostSizePart
  {
    /// <summary>
    /// Null when the host size is not known.
    /// </summary>
    Task<Size?> GetHostSize();
  }
}
