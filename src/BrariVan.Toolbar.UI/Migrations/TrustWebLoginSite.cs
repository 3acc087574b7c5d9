/*
 * Registry Values for zone
 *  0 => Local machine Zone
 *  1 => Trusted sites zone
 *  2 => Internet zone
 *  3 => Restricted sites zone
*/

using System;
using BrariVan.Toolbar.Foundation.WinRegistry;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Migrations
{
    /// <summary>
    /// Runs once, after local settings load. If it throws, it is not marked as completed, so it
    /// runs again on the next startup.
    /// </summary>
    [Migration(nameof(TrustWebLoginSite),
        MigrationStep.StartupAfterLocalSettingsLoaded, 
        MigrationOccurrence.Once,
        errorTolerance: MigrationErrorTolerance.DoNotMarkAsCompletedOnException)]
    class TrustWebLoginSite : IMigration
    {
        readonly IWinRegistryService _winRegistryService;

        public TrustWebLoginSite(IWinRegistryService winRegistryService)
        {
            _winRegistryService = winRegistryService;
        }

        public void Perform(StartupContext startupContext)
        {
            var rootKey = _winRegistryService.OpenUserRegistryKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains", writable: true);

            var host = startupContext.ToolbarContext.Location.WebLoginConfig.WebSsoUri.Host;
            // The last two labels form the root and the rest is the subdomain. For example, with
            // login.example.com the dots are at 5 and 13, so root is example.com and subDomain is
            // login.
            var lastIndexOfDot = host.LastIndexOf('.', host.Length - 1);
            var secondLastIndexOfDot = host.LastIndexOf('.', lastIndexOfDot - 1);
            var root = host.Substring(secondLastIndexOfDot + 1);
            var subDomain = host.Substring(0, secondLastIndexOfDot);

            // Sets the zone for https on that host. Per the table above, 1 is the Trusted sites zone.
            rootKey.CreateSubKey(root)
                .CreateSubKey(subDomain)
                .SetValue("https", 1);
        }
    }
}
