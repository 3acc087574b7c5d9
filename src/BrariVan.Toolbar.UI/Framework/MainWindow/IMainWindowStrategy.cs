namespace BrariVan.Toolbar.UI.Framework.MainWindow
{
    /// <summary>
    /// One way of giving the user the main UI (the toolbar window with its tray icon, or Pandora);
    /// MainWindowServiceProxy forwards the main-window calls to the one currently set.
    /// </summary>
    public interface IMainWindowStrategy : IMainWindowService
    {
    }
}
