/*
 * Magneto form of a web launch message; it also exposes an original IWebAppLaunchMessage and a
 * flag to skip the popup setting.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web
{
    public interface IMagnetoWebAppLaunchMessage : IMagnetoAppLaunchMessage, IWebAppLaunchMessage
    {
        IWebAppLaunchMessage OriginalLaunchMessage { get; }
        bool SkipPopupSetting { get; }
    }
}
