namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    /// <summary>
    /// Runs one kind of app; the runner factory asks for it by this type.
    /// </summary>
    public interface IMagnetoWebAppRunner : IApplicationRunner
    {
    }
}
