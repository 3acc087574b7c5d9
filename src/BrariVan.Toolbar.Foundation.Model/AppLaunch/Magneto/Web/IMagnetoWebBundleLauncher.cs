/*
 * Prepares a Magneto web launch for the given launch message.
 */
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    public interface IMagnetoWebBundleLauncher
    {
        void PrepareMagnetoWebLaunch(ILaunchMessage launchMessage);
    }
}
