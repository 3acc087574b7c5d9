namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    /// <summary>
    /// Launch steps of one kind of app; the step provider factory asks for it by this type.
    /// </summary>
    public interface IMagnetoBundleAppLaunchStepProvider : ILaunchStepProvider
    {
    }
}
