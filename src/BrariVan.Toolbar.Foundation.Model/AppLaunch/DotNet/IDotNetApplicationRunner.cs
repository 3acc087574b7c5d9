namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet
{
    /// <summary>
    /// Runs one kind of app; the runner factory asks for it by this type.
    /// </summary>
    public interface IDotNetApplicationRunner : IApplicationRunner
    {
    }
}
