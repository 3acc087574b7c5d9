namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    /// <summary>
    /// Runs one kind of app; the runner factory asks for it by this type.
    /// </summary>
    public interface IMagnetoBundleAppRunner : IApplicationRunner
    {
    }
}
