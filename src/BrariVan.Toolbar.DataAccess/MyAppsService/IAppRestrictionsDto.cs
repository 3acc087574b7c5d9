/*
 * Where an app may run: desktop, browser and mobile support flags, plus string lists that restrict
 * it to given clients, systems and screens.
 */
namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public interface IAppRestrictionsDto
    {
        bool DesktopSupported { get; }

        bool BrowserSupported { get; }

        bool MobileSupported { get; }

        string[] RestrictedToClients { get; }

        string[] RestrictedToDesktopSystems { get; }

        string[] RestrictedToMobileSystems { get; }

        string[] RestrictedToMobileScreens { get; }
    }
}
