namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe
{
    /// <summary>
    /// Runs one kind of app; the runner factory asks for it by this type.
    /// </summary>
    public interface IExeApplicationRunner : IApplicationRunner
    {
    }
}
