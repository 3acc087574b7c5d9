namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    /// <summary>
    /// A launch step; the step providers ask for it by this type.
    /// </summary>
    public interface ICreateStartupTokenLaunchStep : ILaunchStep
    {
    }
}
