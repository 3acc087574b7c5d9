/*
 * Migration that writes a FEATURE_BROWSER_EMULATION value of 11000 for three toolbar executables
 * under the current user's Software key and under Software\Wow6432Node. Its attribute marks it to
 * run once at startup after local settings load, and not to be marked completed when it throws.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.WinRegistry;
using BrariVan.Toolbar.UI.Services.ToolbarMigrationService;
using BrariVan.Toolbar.UI.Services.ToolbarStartupService;

namespace BrariVan.Toolbar.UI.Migrations
{
    [Migration(nameof(UseIE11AsEmbeddedBrowser),
        MigrationStep.StartupAfterLocalSettingsLoaded,
        MigrationOccurrence.Once,
        errorTolerance: MigrationErrorTolerance.DoNotMarkAsCompletedOnException)]
    class UseIE11AsEmbeddedBrowser : IMigration
    {
        readonly IWinRegistryService _winRegistryService;

        public UseIE11AsEmbeddedBrowser(IWinRegistryService winRegistryService)
        {
            _winRegistryService = winRegistryService;
        }

        public void Perform(StartupContext startupContext)
        {
            CreateRegistryValues(_winRegistryService.OpenUserRegistryKey("Software", writable: true));
            CreateRegistryValues(_winRegistryService.OpenUserRegistryKey(@"Software\Wow6432Node", writable: true));
        }

        private static void CreateRegistryValues(IWinRegistryKey baseKey)
        {
            // A base key that comes back null is skipped, so the other base still gets its values.
            if (baseKey == null)
            {
                return;
            }

            // Each name is passed to CreateSubKey in turn, going down one level per call until the
            // feature key is reached.
            var featureControlKey = baseKey
                .CreateSubKey("Microsoft")
                .CreateSubKey("Internet Explorer")
                .CreateSubKey("Main")
                .CreateSubKey("FeatureControl")
                .CreateSubKey("FEATURE_BROWSER_EMULATION");

            //Values
            featureControlKey.SetValue("BrariVan.Toolbar.exe", 11000);
            // Each executable gets its own value name under the feature key, all with the same
            // number.
            featureControlKey.SetValue("BrariVan.Toolbar.Lite.exe", 11000);
            featureControlKey.SetValue("BrariVan.Toolbar.WebBrowsers.IEHost.exe", 11000);
        }
    }
}
