namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// An entry of a menu (cog menu or tray menu): a cog item, a separator or a tray-only item.
    /// </summary>
    public interface IMenuItemViewModel
    {
    }
}
