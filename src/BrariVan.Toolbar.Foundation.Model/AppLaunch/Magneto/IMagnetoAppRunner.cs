namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Runs Magneto apps; the runner factory asks for it by this type.
    /// </summary>
    public interface IMagnetoAppRunner : IApplicationRunner
    {
    }
}
