namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.LaunchSteps
{
    /// <summary>
    /// A launch step; the step providers ask for it by this type.
    /// </summary>
    public interface IApplyDirectLinkWebAppParamsStep : ILaunchStep
    {
    }
}
