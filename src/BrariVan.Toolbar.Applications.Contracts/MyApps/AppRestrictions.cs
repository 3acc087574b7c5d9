/*
 * Immutable record of where an app may run: three platform support flags and four string arrays
 * naming allowed clients, desktop systems, mobile systems and mobile screens. Nothing here
 * interprets or checks these values.
 */
namespace BrariVan.Toolbar.Applications.Contracts.MyApps
{
    public class AppRestrictions
    {
        public AppRestrictions(
            bool desktopSupported,
            bool browserSupported,
            bool mobileSupported,
            string[] restrictedToClients,
            string[] restrictedToDesktopSystems,
            string[] restrictedToMobileSystems,
            string[] restrictedToMobileScreens)
        {
            this.DesktopSupported = desktopSupported;
            this.BrowserSupported = browserSupported;
            this.MobileSupported = mobileSupported;
            // Each array keeps the caller's reference, so null stays null and later edits to a
            // passed array show through these properties.
            this.RestrictedToClients = restrictedToClients;
            this.RestrictedToDesktopSystems = restrictedToDesktopSystems;
            this.RestrictedToMobileSystems = restrictedToMobileSystems;
            this.RestrictedToMobileScreens = restrictedToMobileScreens;
        }

        public bool DesktopSupported { get; }
        public bool BrowserSupported { get; }
        public bool MobileSupported { get; }
        public string[] RestrictedToClients { get; }
        public string[] RestrictedToDesktopSystems { get; }
        public string[] RestrictedToMobileSystems { get; }
        public string[] RestrictedToMobileScreens { get; }
    }
}
