namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Raises InternalComponentCrashed when a Magneto component (the MagnetoWeb bundle) crashes.
    /// </summary>
    public interface IMagnetoCrashMonitor : IInternalComponentCrashReporter
    {
    }
}
