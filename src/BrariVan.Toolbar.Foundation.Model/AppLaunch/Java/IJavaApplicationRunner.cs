namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java
{
    /// <summary>
    /// Runs Java apps; the runner factory asks for it by this type.
    /// </summary>
    public interface IJavaApplicationRunner : IApplicationRunner
    {
    }
}
