using System;
using System.Linq;
using System.Reflection;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Toolbar Next app keys
    /// </summary>
    public static class WellKnownAppKeys
    {
        /// <summary>
        /// See AppInfoSection.
        /// </summary>
        public const string AppInfoAppKeyPrefix = "AppInfo_";

        /// <summary>
        /// See AppMarket.
        /// </summary>
        public const string AppMarketAppKey = "APP0";

        /// <summary>
        /// See ChangePassword.
        /// </summary>
        public const string ChangePasswordAppKey = "ChangePassword";

        /// <summary>
        /// See SetSecurityQuestion.
        /// </summary>
        public const string SetSecurityQuestionAppKey = "SetSecurityQuestion";

        /// <summary>
        /// For TBC WebEngine.
        /// </summary>
        public const string ToolbarAppKey = "TBNG";

        /// <summary>
        /// Wrapper over ToolbarNextStarter.
        /// </summary>
        public const string ChromiumHostKey = "ChromiumHost";

        /// <summary>
        /// Wrapper over ToolbarNextStarter.
        /// </summary>
        public const string ChromiumEngineResourcesKey = "ChromiumHostResources";

        /// <summary>
        /// Wrapper over ToolbarNextStarter via Electron.
        /// </summary>
        public const string ElectronHostKey = "AutobahnElectron";

        /// <summary>
        /// Wrapper over ToolbarNextStarter via WebBrowser.
        /// </summary>
        public const string IEHostKey = "IEHost";

        /// <summary>
        /// Wrapper over ToolbarNextStarter run by ie in win10.
        /// </summary>
        public const string WebView2HostKey = "WebView2Host";

        /// <summary>
        /// Wrapper over ToolbarNextStarter via WebBrowser with legacy document mode.
        /// </summary>
        public const string IECompatibleHostKey = "LegacyIEHost";

        /// <summary>
        /// Wrapper over ToolbarNextStarter.
        /// </summary>
        public const string DesktopShellMultiProcessHostAppKey = "MPHOST";

        /// <summary>
        /// Web app.
        /// </summary>
        public const string MagnetoWebAppKey = "MagnetoWeb";

        /// <summary>
        /// Web app.
        /// </summary>
        public const string PlexusBrokerAppKey = "PlexusBroker";

        /// <summary>
        /// See SystemHealthChecker.
        /// </summary>
        public const string CheckerAppKey = "TBNG-STATISTICS";

        /// <summary>
        /// See SystemHealthHelper.
        /// </summary>
        public const string HelperAppKey = "TBNG-HELPER";

        /// <summary>
        /// See NextMagnetoAutomationApp.
        /// </summary>
        public const string MagnetoAutomationAppKey = "TBNG-MAGNETO-AUTOMATION";

        /// <summary>
        /// See webAppKey
        /// </summary>
        public const string WebView2RuntimeAppKey = "WebView2Runtime";

        /// <summary>
        /// See MagnetoWebAppsUpdater
        /// </summary>
        public const string ToolbarJdkAppKey = "tb_java_runtime";

        /// <summary>
        /// See WebAppDependenciesDownloader
        /// </summary>
        public const string PlexusMetadataAppKey = "PlexusMetadata";

        /// <summary>
        /// See AppMarketGroupChangedFolderWatcher
        /// </summary>
        public const string ManifestAppKey = "tbng_manifest";

        /// <summary>
        /// CBB help center
        /// </summary>
        public const string HelpCenterAppKey = "AUTOBAHN_HELP";

        /// <summary>
        /// Synapse app (an app running inside Toolbar)
        /// </summary>
        public const string SynapsePseudoAppKey = "Synapse";

        /// <summary>
        /// ABChat app (an app running inside Toolbar)
        /// </summary>
        public const string SupportChatAppKey = "ABCHAT";

        /// <summary>
        /// See <code>Notification</code>
        /// </summary>
        public const string AlertsNotifierElectronAppKey = "ElectronNotifier";

        /// <summary>
        /// See <see cref="Services.Pandora.PandoraElectronApp"/>
        /// </summary>
        public const string PandoraElectronAppKey = "Pandora";

        /// <summary>
        /// See <see cref="CbbCompatibleMissionControlApp"/>
        /// </summary>
        public const string DesktopShellMissionControlAppKey = "TBWMNG";

        /// <summary>
        /// See <see cref="CbbSupportContactsApp"/>
        /// </summary>
        public const string SupportContactsCBSAppKey = "CBSSC";

        /// <summary>
        /// See <see cref="GtbSupportContactsApp"/>
        /// </summary>
        public const string SupportContactsGTBAppKey = "GTBSC";

        /// <summary>
        /// See <see cref="CbbSupportMaterialsApp"/>
        /// </summary>
        public const string SupportMaterialsCBSAppKey = "CBSSM";

        /// <summary>
        /// See <see cref="GtbSupportMaterialsApp"/>
        /// </summary>
        public const string SupportMaterialsGTBAppKey = "GTBSM";

        /// <summary>
        /// See WebAnalyticsTracker
        /// </summary>
        public const string WebAnalyticTrackerAppKey = "ABA_WEB_TRACKER";

        /// <summary>
        /// Web UI for Neo AVF Web Popup.
        /// </summary>
        public const string WebPopup = "TBNG-WEB-POPUP";

        /// <summary>
        /// LanriTia Service
        /// </summary>
        public const string LanriTiaService = "TBSV";

        /// <summary>
        /// System Info App Key
        /// </summary>
        public const string SystemInfoAppKey = "TBNG-SYSTEM-INFO";

        /// <summary>
        /// Flask Net App Key
        /// </summary>
        public const string FlaskNet = "FLASK";

        /// <summary>
        /// Abfx4 App Key
        /// </summary>
        public const string Abfx4 = "ABFX4";

        /// <summary>
        /// Chosen at runtime from the OS platform and bitness. Any other platform throws
        /// PlatformNotSupportedException.
        /// </summary>
        public static string DotnetRuntimeAppKey
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.Is64BitOperatingSystem)
                {
                    return "DOTNET_RUNTIME_WIN_x64";
                }

                if (Environment.OSVersion.Platform == PlatformID.Win32NT && !Environment.Is64BitOperatingSystem)
                {
                    return "DOTNET_RUNTIME_WIN_x86";
                }

                if (Environment.OSVersion.Platform == PlatformID.MacOSX)
                {
                    return "DOTNET_RUNTIME_MACOS_x64";
                }

                throw new PlatformNotSupportedException();
            }
        }

        /// <summary>
        /// Both arrays are filled once, by reflection, in the static constructor below.
        /// </summary>
        private static readonly string[] AllKeys;
        private static readonly string[] AllPrefixes;

        /// <summary>
        /// Collects every public static string field, so adding a new const key includes it
        /// automatically. Constants ending in "_" are treated as prefixes and all other constants
        /// as exact keys. The DotnetRuntimeAppKey property is a property, not a field, so it is not
        /// included.
        /// </summary>
        static WellKnownAppKeys()
        {
            var allFields = typeof(WellKnownAppKeys)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(x => x.FieldType == typeof(string))
                .Select(@field => @field.GetValue(null).ToString())
                .ToArray();

            // Except also removes duplicates, so two constants with the same value count once.
            AllPrefixes = allFields.Where(x => x.EndsWith("_")).ToArray();
            AllKeys = allFields.Except(AllPrefixes).ToArray();
        }

        /// <summary>
        /// Returns whether provided app key is either a well-known (i.e. original) or a well-known-prefixed app key.
        /// Suffix makes it logically "dynamic" app key for a certain purpose.
        /// </summary>
        /// <param name="appKey">App key to check.</param>
        /// <returns>True if provided key is a well-known app key.</returns>
        public static bool IsWellKnownApp(string appKey)
        {
            // The exclude filter here never excludes anything.
            return IsWellKnownAppCore(appKey, _ => false);
        }

        public static bool ShouldNotBePersisted(string appKey)
        {
            return IsWellKnownAppCore(appKey, _ => false);
        }

        public static bool ShouldNotBeOnSessionExpirationScreen(string appKey)
        {
            return IsWellKnownAppCore(appKey, _ => false);
        }

        /// <summary>
        /// Null always returns false. Matching is exact and ordinal for keys, and culture-sensitive
        /// StartsWith for prefixes; for example, "AppInfo_Foo" matches through the "AppInfo_"
        /// prefix.
        /// </summary>
        private static bool IsWellKnownAppCore(string appKey, Func<string, bool> excludeFilter)
        {
            return appKey != null && !excludeFilter(appKey) &&
                (AllKeys.Contains(appKey) || AllPrefixes.Any(appKey.StartsWith));
        }
    }
}
