/*
 * Lists whether the toolbar is stopped, running or has crashed.
 */
namespace BrariVan.Toolbar.Model {
  public enum ToolbarRunningState {
    IsStopped = 0,
    IsRunning,
    IsCrashed,
  }
}
