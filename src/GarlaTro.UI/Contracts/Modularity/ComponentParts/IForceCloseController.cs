namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
  /// <summary>
  /// Forces the window to close without any confirmation.
  /// </summary>
  public interface IForceCloseController
  {
    void ForceClose();
    /// <summary>
    /// True after ForceClose has been called.
    /// </summary>
    bool CloseForced { get; }
  }
}
