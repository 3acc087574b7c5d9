namespace BrariVan.Toolbar.Foundation.UI.Dialogs.PandoraCrashDialog {
  /// <summary>
  /// The user's choice in the crash dialog. RestartWithFallBackUI restarts, unlike Exit.
  /// </summary>
  public enum PandoraCrashDialogResult
  {
    Restart,
    Exit,
    RestartWithFallBackUI
  }
}
