/*
 * Turns an IAppDetails into the concrete toolbar app model by switching on its AppType, then
 * applies launch restrictions. Web apps first get a style key from the web style cache, and are
 * restricted when they need a 64-bit browser that the command line or a 32-bit OS rules out. Exe
 * apps are restricted when the installed check fails. After construction, an app without launch
 * permission is restricted; otherwise, in ExtAppsOnly mode, an app outside the exempt set is
 * restricted. With ToolbarApp's RestrictLaunch, a later restriction overwrites the reason set by
 * an earlier one.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using static Common.Logging.LogManager;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    internal sealed class ToolbarAppFactory : IToolbarAppFactory
    {
        private static readonly global::Common.Logging.ILog Log = GetLogger<ToolbarAppFactory>();

        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IExeAppInstalledChecker _exeAppInstalledChecker;
        private readonly IOSVersionService _osVersionService;
        private readonly IWebAppStyleCache _webAppStyleCache;
        private readonly IBrowserEngineDescriptorsFactory _browserEngineDescriptorsFactory;

        public ToolbarAppFactory(IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            ICommandLineArguments commandLineArguments,
            IExeAppInstalledChecker exeAppInstalledChecker,
            IOSVersionService osVersionService,
            IWebAppStyleCache webAppStyleCache,
            IBrowserEngineDescriptorsFactory browserEngineDescriptorsFactory)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _commandLineArguments = commandLineArguments;
            _exeAppInstalledChecker = exeAppInstalledChecker;
            _osVersionService = osVersionService;
            _webAppStyleCache = webAppStyleCache;
            _browserEngineDescriptorsFactory = browserEngineDescriptorsFactory;
        }

        /// <summary>
        /// Throws for an AppType it does not handle; for every other type it returns a constructed
        /// app.
        /// </summary>
        public IModifiableToolbarApp Create(IAppDetails appDetails)
        {
            IModifiableToolbarApp app;

            switch (appDetails.AppType)
            {
                case AppType.Web:
                    // The bool result is not checked, so styleKey is passed on in whatever state
                    // the out call left it.
                    _webAppStyleCache.TryGetWebApplicationEntryPointKey(appDetails.AppKey, out string styleKey);
                    var webApp = new WebApp(appDetails, _toolbarDirectoriesProvider, appDetails.BrowserTechnology, styleKey);
                    app = webApp;
                    // Runs before the permission checks below, so a web app that is both
                    // 64-bit-restricted and denied permission ends up with NoPermissions as its
                    // reason.
                    Restrict64BitWebApp(webApp);
                    break;
                case AppType.DotNet:
                    app = new DotNetApp(appDetails, _toolbarDirectoriesProvider);
                    break;
                case AppType.Electron:
                    // Electron apps go through the AllowLaunch and ExtAppsOnly checks below.
                    app = new ElectronApp(appDetails, _toolbarDirectoriesProvider);
                    break;
                case AppType.PackagedJava:
                    app = new PackagedJavaApp(appDetails, _toolbarDirectoriesProvider);
                    break;
                case AppType.DesktopShellBundle:
                    // Uses DesktopShellBundleApp only for a key other than MagnetoWeb that has no
                    // workspace support; MagnetoWeb, or any bundle that supports workspaces,
                    // becomes a MagnetoBundleApp.
                    app = !string.Equals(appDetails.AppKey, "MagnetoWeb", System.StringComparison.InvariantCulture) && appDetails.SupportsWorkspaces == false
                        ? (IModifiableToolbarApp)new DesktopShellBundleApp(appDetails, _toolbarDirectoriesProvider)
                        : new MagnetoBundleApp(appDetails, _toolbarDirectoriesProvider);
                    break;
                case AppType.Java:
                    app = new JavaApp(appDetails, _toolbarDirectoriesProvider);
                    break;
                case AppType.Exe:
                    app = CreateExeApp(appDetails, _toolbarDirectoriesProvider);
                    break;
                case AppType.DesktopShellEntryPoint:
                    // Workspace support selects the Magneto model over the plain desktop shell
                    // model.
                    app = appDetails.SupportsWorkspaces
                        ? (IModifiableToolbarApp)new MagnetoApp(appDetails, _toolbarDirectoriesProvider)
                        : new DesktopShellApp(appDetails, _toolbarDirectoriesProvider);
                    break;
                default:
                    throw new System.ApplicationException("Failed to create ToolbarApp for application {0}, AppType was unknown.");
            }

            // Permission is checked first: a denied app gets NoPermissions, and the ExtAppsOnly
            // check is skipped for it.
            if (!appDetails.AllowLaunch)
            {
                app.RestrictLaunch(LaunchRestrictionReason.NoPermissions);
            }
            else if (_commandLineArguments.ExtAppsOnly && !IsEmbeddedOrExtApp(app))
            {
                app.RestrictLaunch(LaunchRestrictionReason.NotAllowedInCurrentEnvironment);
            }

            return app;
        }

        /// <summary>
        /// RestrictLaunch is an explicit interface member, so the WebApp is cast to
        /// IModifiableToolbarApp to call it.
        /// </summary>
        private void Restrict64BitWebApp(WebApp app)
        {
            // 64-bit browsers are not allowed if Disable64BitChromiumApps is in effect or the OS is 32-bit
            if (_commandLineArguments.Disable64BitChromiumApps || _osVersionService.Description.Bitness == OSBitness.X86)
            {
                // if app uses 64 bit browser - restrict it
                if (app.WebAppDetails.BrowserTechnology.Engine.Is64BitBrowser)
                {
                    ((IModifiableToolbarApp)app).RestrictLaunch(LaunchRestrictionReason.Requrires64BitOS);
                }
            }
        }

        /// <summary>
        /// Lists the apps exempt from the ExtAppsOnly restriction: embedded apps, every exe and web
        /// app, and four fixed keys.
        /// </summary>
        private static bool IsEmbeddedOrExtApp(IToolbarApp app)
        {
            return app.IsEmbeddedApp || app.Type == AppType.Exe || app.Type == AppType.Web ||
                   app.AppKey == "ElectronNotifier" || app.AppKey == "TBNG-STATISTICS" ||
                   app.AppKey == "TBNG-HELPER" || app.AppKey == "TBNG-SYSTEM-INFO";
        }

        /// <summary>
        /// The installed check receives the fully built ExeApp. A NotInstalled reason can be
        /// overwritten only by the later NoPermissions restriction, because exe apps are always
        /// exempt from the ExtAppsOnly check.
        /// </summary>
        private IModifiableToolbarApp CreateExeApp(IAppDetails appDetails, IToolbarDirectoriesProvider toolbarDirectoriesProviderFactory)
        {
            var exeApp = new ExeApp(appDetails, toolbarDirectoriesProviderFactory);

            if (!_exeAppInstalledChecker.IsAppInstalled(exeApp))
            {
                ((IModifiableToolbarApp)exeApp).RestrictLaunch(LaunchRestrictionReason.NotInstalled);
            }

            return exeApp;
        }
    }
}
