namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Launch steps of web apps; the step provider factory asks for it by this type.
    /// </summary>
    public interface IWebAppLaunchStepProvider : ILaunchStepProvider
    {
    }
}
