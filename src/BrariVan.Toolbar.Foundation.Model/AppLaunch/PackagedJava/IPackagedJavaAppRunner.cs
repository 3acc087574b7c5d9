namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava
{
    /// <summary>
    /// Runs packaged Java apps; the runner factory asks for it by this type.
    /// </summary>
    public interface IPackagedJavaAppRunner : IApplicationRunner
    {
    }
}
