namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Runs one kind of app; the runner factory asks for it by this type.
    /// </summary>
    public interface IDesktopShellAppRunner : IApplicationRunner
    {
    }
}
