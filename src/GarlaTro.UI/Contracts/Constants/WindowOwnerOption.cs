namespace GarlaTro.UI.Contracts.Constants
{
  public enum WindowOwnerOption
  {
    /// <summary>
    /// Leaves the owner choice to the default behaviour.
    /// </summary>
    Default,

    /// <summary>
    /// Attaches the WPF window as an owned window to the Shell Window.
    /// (Smaller windows of the same app next to main window.)
    /// </summary>
    Attached,

    /// <summary>
    /// No owner
    /// </summary>
    Detached
  }
}
