namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// A line between menu entries.
    /// </summary>
    public class SeparatorViewModel : IMenuItemViewModel
    {
    }

    /// <summary>
    /// A separator among the cog menu entries; the tray menu leaves these out.
    /// </summary>
    public class SeparatorCogMenuItemViewModel : SeparatorViewModel
    {
    }
}
