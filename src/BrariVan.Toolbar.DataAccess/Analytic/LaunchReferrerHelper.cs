/*
 * Reports, as an extension on LaunchReferrer, whether a launch counts as automatic: the five
 * listed values give true and every other value falls to the default and gives false.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public static class LaunchReferrerHelper
    {
        public static bool IsAutoLaunch(this LaunchReferrer launchReferrer)
        {
            switch (launchReferrer)
            {
                case LaunchReferrer.AutoLaunch:
                case LaunchReferrer.RestoreLayout:
                case LaunchReferrer.RevertLayout:
                case LaunchReferrer.ShareLayout:
                case LaunchReferrer.ActivateSaved:
                    return true;
                default:
                    return false;
            }
        }
    }
}
