namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Java
{
    /// <summary>
    /// Launch steps of Java apps; the step provider factory asks for it by this type.
    /// </summary>
    public interface IJavaAppLaunchStepProvider : ILaunchStepProvider
    {
    }
}
