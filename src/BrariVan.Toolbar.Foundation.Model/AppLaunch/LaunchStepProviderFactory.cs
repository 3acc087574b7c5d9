/*
 * Picks the launch step provider that matches the concrete kind of a launch message. The
 * constructor stores one provider factory per message kind without invoking any of them. Create
 * calls the message's Dispatch with one lambda per kind, and the lambda for the matching kind
 * invokes its stored factory at that moment. Supporting a new message kind therefore needs a new
 * constructor parameter, a new field and a lambda in the matching Dispatch position.
 */
using System;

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
    internal sealed class LaunchStepProviderFactory : ILaunchStepProviderFactory
    {
        /// <summary>
        /// The parameter order here differs from the Dispatch argument order in Create, where the
        /// Java factory comes before the Exe factory. Match factories by Dispatch position, not by
        /// this list.
        /// </summary>
        public LaunchStepProviderFactory(
            Func<IWebAppLaunchStepProvider> webAppLaunchStepProviderFactory,
            Func<IDotNetLaunchStepProvider> dotNetLaunchStepProviderFactory,
            Func<IExeAppLaunchStepProvider> exeAppLaunchStepProviderFactory,
            Func<IJavaAppLaunchStepProvider> javaAppLaunchStepProviderFactory,
            Func<IDesktopShellAppLaunchStepProvider> desktopShellAppLaunchStepProviderFactory,
            Func<IMagnetoWebAppLaunchStepProvider> desktopShellWebAppLaunchStepProviderFactory,
            Func<IMagnetoAppLaunchStepProvider> magnetoAppLaunchStepProviderFactory,
            Func<IMagnetoBundleAppLaunchStepProvider> magnetoBundleAppLaunchStepProviderFactory,
            Func<IPackagedJavaAppLaunchStepProvider> packagedJavaAppLaunchStepProviderFactory,
            Func<IElectronLaunchStepProvider> electronAppLaunchStepProviderFactory)
        {
            _webAppLaunchStepProviderFactory = webAppLaunchStepProviderFactory;
            _dotNetLaunchStepProviderFactory = dotNetLaunchStepProviderFactory;
            _exeAppLaunchStepProviderFactory = exeAppLaunchStepProviderFactory;
            _javaAppLaunchStepProviderFactory = javaAppLaunchStepProviderFactory;
            _desktopShellAppLaunchStepProviderFactory = desktopShellAppLaunchStepProviderFactory;
            // This field holds the IMagnetoWebAppLaunchStepProvider factory and is used in the
            // sixth Dispatch slot.
            _desktopShellWebAppLaunchStepProviderFactory = desktopShellWebAppLaunchStepProviderFactory;
            _magnetoAppLaunchStepProviderFactory = magnetoAppLaunchStepProviderFactory;
            _magnetoBundleAppLaunchStepProviderFactory = magnetoBundleAppLaunchStepProviderFactory;
            _packagedJavaAppLaunchStepProviderFactory = packagedJavaAppLaunchStepProviderFactory;
            _electronAppLaunchStepProviderFactory = electronAppLaunchStepProviderFactory;
        }

        public ILaunchStepProvider Create(ILaunchMessage launchMessage)
        {
            // The app key is logged before dispatching, so each log line ties the provider choice
            // to a specific app.
            Log.DebugFormat("Creating launch step provider for '{0}'", launchMessage.AppKey);

            // The lambdas carry no explicit types, so each is matched to a message kind purely by
            // its position in the argument list. Reordering them would send messages to the wrong
            // provider. Only the lambda for the message's own kind runs, so exactly one factory is
            // invoked per call.
            return launchMessage.Dispatch<ILaunchStepProvider>(
                webApp => _webAppLaunchStepProviderFactory(),
                dotNetApp => _dotNetLaunchStepProviderFactory(),
                javaApp => _javaAppLaunchStepProviderFactory(),
                exeApp => _exeAppLaunchStepProviderFactory(),
                desktopShellApp => _desktopShellAppLaunchStepProviderFactory(),
                desktopShellWebApp => _desktopShellWebAppLaunchStepProviderFactory(),
                magnetoApp => _magnetoAppLaunchStepProviderFactory(),
                magnetoBundleApp => _magnetoBundleAppLaunchStepProviderFactory(),
                packagedJavaApp => _packagedJavaAppLaunchStepProviderFactory(),
                electronApp => _electronAppLaunchStepProviderFactory());
        }

        /// <summary>
        /// A single static logger is shared by every instance of this factory.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<LaunchStepProviderFactory>();

        /// <summary>
        /// Each field holds a provider factory rather than a provider, so a provider is only
        /// obtained when Create dispatches a message of that kind.
        /// </summary>
        private readonly Func<IWebAppLaunchStepProvider> _webAppLaunchStepProviderFactory;
        private readonly Func<IDotNetLaunchStepProvider> _dotNetLaunchStepProviderFactory;
        private readonly Func<IExeAppLaunchStepProvider> _exeAppLaunchStepProviderFactory;
        private readonly Func<IJavaAppLaunchStepProvider> _javaAppLaunchStepProviderFactory;
        private readonly Func<IDesktopShellAppLaunchStepProvider> _desktopShellAppLaunchStepProviderFactory;
        private readonly Func<IMagnetoWebAppLaunchStepProvider> _desktopShellWebAppLaunchStepProviderFactory;
        private readonly Func<IMagnetoAppLaunchStepProvider> _magnetoAppLaunchStepProviderFactory;
        private readonly Func<IMagnetoBundleAppLaunchStepProvider> _magnetoBundleAppLaunchStepProviderFactory;
        private readonly Func<IPackagedJavaAppLaunchStepProvider> _packagedJavaAppLaunchStepProviderFactory;
        private readonly Func<IElectronLaunchStepProvider> _electronAppLaunchStepProviderFactory;
    }
}
