namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedApp
{
    /// <summary>
    /// Launch steps shared by the packaged apps; their own step providers hand on to it.
    /// </summary>
    public interface IPackagedAppLaunchStepProvider : ILaunchStepProvider
    {
    }
}
