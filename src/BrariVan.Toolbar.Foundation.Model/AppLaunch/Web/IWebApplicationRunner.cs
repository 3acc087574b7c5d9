namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
    /// <summary>
    /// Runs web apps; the runner factory asks for it by this type.
    /// </summary>
    public interface IWebApplicationRunner : IApplicationRunner
    {
    }
}
