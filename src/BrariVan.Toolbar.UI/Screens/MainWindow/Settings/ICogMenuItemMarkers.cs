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

    /// <summary>
    /// The Send Logs entry of the cog menu, registered under its own service.
    /// </summary>
    public interface ISendLogsCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The Contacts entry of the cog menu, registered under its own service.
    /// </summary>
    public interface IContactsCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The Chat entry of the cog menu, registered under its own service.
    /// </summary>
    public interface IChatCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The Connectivity Settings entry of the cog menu, registered under its own service.
    /// </summary>
    public interface IProxySettingsCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The Change Password entry of the cog menu, registered under its own service.
    /// </summary>
    public interface IChangePasswordCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The Set security question entry of the cog menu, registered under its own service.
    /// </summary>
    public interface ISetSecurityQuestionCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The Restart entry of the cog menu, registered under its own service.
    /// </summary>
    public interface IRestartCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The Downloads entry of the cog menu, registered under its own service.
    /// </summary>
    public interface IDownloadsCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The Always on top entry of the cog menu, registered under its own service.
    /// </summary>
    public interface ITopmostCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }

    /// <summary>
    /// The Bring all Views to Front entry of the cog menu, registered under its own service.
    /// </summary>
    public interface IBringWindowsToFrontCogMenuItemViewModel : ICogMenuItemViewModel
    {
    }
}
