namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto
{
    /// <summary>
    /// Launch steps of Magneto apps; the step provider factory asks for it by this type.
    /// </summary>
    public interface IMagnetoAppLaunchStepProvider : ILaunchStepProvider
    {
    }
}
