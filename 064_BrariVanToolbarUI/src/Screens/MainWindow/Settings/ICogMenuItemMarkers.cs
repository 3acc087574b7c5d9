namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// The Help Centre entry of the cog menu, registered under its own service.
    /// </summary>
    public interface IHelpCenterCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The start-with-Windows entry of the cog menu, registered under its own service.
    /// </summary>
    public interface IAutostartToolbarCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }
}
