namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    /// <summary>
    /// Checks whether an app may run while web single sign-on is off.
    /// </summary>
    public interface ICheckWebSsoLessModeStep : ILaunchStep
    {
    }
}
