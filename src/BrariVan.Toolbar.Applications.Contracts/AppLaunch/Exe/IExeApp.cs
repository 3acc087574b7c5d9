namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe
{
    /// <summary>
    /// An executable started from its default location's command line; visitors tell it apart by
    /// this type.
    /// </summary>
    public interface IExeApp : IToolbarApp
    {
    }

    /// <summary>
    /// Launch message of an executable app; it carries only the common launch data.
    /// </summary>
    public interface IExeAppLaunchMessage : ILaunchMessage
    {
    }
}
