/*
 * Picks the runner for a launch message according to the message's kind. Ten delegates, one per
 * runner interface, come in through the constructor and are kept in fields. Create logs the app
 * key and hands the message's Dispatch one typed lambda per launch-message interface. The lambda
 * that Dispatch picks calls its delegate and returns that runner. The factory keeps no other
 * state, and no delegate is invoked until Create runs.
 */
using System.Diagnostics.CodeAnalysis;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DotNet;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Electron;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Exe;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Java;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    internal sealed class ApplicationRunnerFactory : IApplicationRunnerFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<ApplicationRunnerFactory>();

        /// <summary>
        /// Each field is a delegate that yields a runner on demand. Pairing goes by interface type,
        /// not by field name, so the field named for desktop-shell web apps supplies
        /// IMagnetoWebAppRunner.
        /// </summary>
        private readonly System.Func<IWebApplicationRunner> _webApplicationRunnerFactory;
        private readonly System.Func<IDotNetApplicationRunner> _dotNetApplicationRunnerFactory;
        private readonly System.Func<IJavaApplicationRunner> _javaApplicationRunnerFactory;
        private readonly System.Func<IExeApplicationRunner> _exeApplicationRunnerFactory;
        private readonly System.Func<IDesktopShellAppRunner> _desktopShellApplicationRunnerFactory;
        private readonly System.Func<IMagnetoWebAppRunner> _desktopShellWebApplicationRunnerFactory;
        private readonly System.Func<IMagnetoAppRunner> _magnetoAppRunnerFactory;
        private readonly System.Func<IMagnetoBundleAppRunner> _magnetoBundleAppRunnerFactory;
        private readonly System.Func<IPackagedJavaAppRunner> _packagedJavaApplicationRunnerFactory;
        private readonly System.Func<IElectronApplicationRunner> _electronApplicationRunnerFactory;

        /// <summary>
        /// The constructor takes the packaged-Java delegate before the Magneto-bundle one, which
        /// differs from the field order. Positional callers must follow this parameter list, not
        /// the field list.
        /// </summary>
        public ApplicationRunnerFactory(
            System.Func<IWebApplicationRunner> webApplicationRunnerFactory,
            System.Func<IDotNetApplicationRunner> dotNetApplicationRunnerFactory,
            System.Func<IJavaApplicationRunner> javaApplicationRunnerFactory,
            System.Func<IExeApplicationRunner> exeApplicationRunnerFactory,
            System.Func<IDesktopShellAppRunner> desktopShellApplicationRunnerFactory,
            System.Func<IMagnetoWebAppRunner> desktopShellWebApplicationRunnerFactory,
            System.Func<IMagnetoAppRunner> magnetoAppRunnerFactory,
            System.Func<IPackagedJavaAppRunner> packagedJavaApplicationRunnerFactory,
            System.Func<IMagnetoBundleAppRunner> magnetoBundleAppRunnerFactory,
            System.Func<IElectronApplicationRunner> electronApplicationRunnerFactory)
        {
            _webApplicationRunnerFactory = webApplicationRunnerFactory;
            _dotNetApplicationRunnerFactory = dotNetApplicationRunnerFactory;
            _javaApplicationRunnerFactory = javaApplicationRunnerFactory;
            _exeApplicationRunnerFactory = exeApplicationRunnerFactory;
            _desktopShellApplicationRunnerFactory = desktopShellApplicationRunnerFactory;
            _desktopShellWebApplicationRunnerFactory = desktopShellWebApplicationRunnerFactory;
            _magnetoAppRunnerFactory = magnetoAppRunnerFactory;
            _packagedJavaApplicationRunnerFactory = packagedJavaApplicationRunnerFactory;
            _magnetoBundleAppRunnerFactory = magnetoBundleAppRunnerFactory;
            _electronApplicationRunnerFactory = electronApplicationRunnerFactory;
        }

        /// <summary>
        /// The message's AppKey is read for logging before dispatch, so a null message fails there.
        /// Each lambda ignores its argument and only invokes the delegate for its type. The runner
        /// returned therefore depends solely on which launch-message interface the message matches.
        /// </summary>
        public IApplicationRunner Create(ILaunchMessage launchMessage)
        {
            Log.DebugFormat("Creating application runner for '{0}'", launchMessage.AppKey);
            // IMagnetoWebAppLaunchMessage and IMagnetoAppLaunchMessage are separate branches that
            // lead to different runners. Some lambda parameter names do not match their types, for
            // example magnetoWebApp on IMagnetoAppLaunchMessage, so go by the types.
            return launchMessage.Dispatch<IApplicationRunner>(
                (IWebAppLaunchMessage webApp) => _webApplicationRunnerFactory(),
                (IDotNetAppLaunchMessage dotNetApp) => _dotNetApplicationRunnerFactory(),
                (IJavaAppLaunchMessage javaApp) => _javaApplicationRunnerFactory(),
                (IExeAppLaunchMessage exeApp) => _exeApplicationRunnerFactory(),
                (IDesktopShellAppLaunchMessage desktopShellApp) => _desktopShellApplicationRunnerFactory(),
                (IMagnetoWebAppLaunchMessage desktopShellWebApp) => _desktopShellWebApplicationRunnerFactory(),
                (IMagnetoAppLaunchMessage magnetoWebApp) => _magnetoAppRunnerFactory(),
                (IMagnetoBundleAppLaunchMessage magnetoBundleApp) => _magnetoBundleAppRunnerFactory(),
                (IPackagedJavaAppLaunchMessage packagedJavaApp) => _packagedJavaApplicationRunnerFactory(),
                (IElectronAppLaunchMessage electronApp) => _electronApplicationRunnerFactory());
        }
    }
}
