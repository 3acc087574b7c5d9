/*
 * Turns a launchable app and its launch parameters into a launch message. Create checks the
 * parameters, logs the request, and throws before any message is built when the app may not
 * launch. Otherwise the app's own Dispatch picks exactly one of nine injected per-kind factories
 * to build the message. Finally, Create copies an optional extra progress reporter onto the
 * result. The constructor stores the factories in readonly fields, and Create keeps no other state
 * between calls.
 */
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DotNet;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Electron;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Exe;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Java;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.PackagedJava;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    /// <summary>
    /// Refuses launches that are not allowed, then hands the app to the factory matching its
    /// concrete type.
    /// </summary>
    internal sealed class LaunchMessageFactory : ILaunchMessageFactory
    {
        /// <summary>
        /// Takes one factory per app kind, and the order matches the handler order passed to
        /// Dispatch in Create. Nothing is null-checked here, so a factory is only touched when an
        /// app of its kind is dispatched.
        /// </summary>
        public LaunchMessageFactory(IWebAppLaunchMessageFactory webAppLaunchMessageFactory,
                                    IDotNetAppLaunchMessageFactory dotNetAppLaunchMessageFactory,
                                    IJavaAppLaunchMessageFactory javaAppLaunchMessageFactory,
                                    IExeAppLaunchMessageFactory exeAppLaunchMessageFactory,
                                    IDesktopShellAppLaunchMessageFactory desktopShellAppLaunchMessageFactory,
                                    IMagnetoAppLaunchMessageFactory magnetoAppLaunchMessageFactory,
                                    IMagnetoBundleAppLaunchMessageFactory magnetoBundleAppLaunchMessageFactory,
                                    IPackagedJavaAppLaunchMessageFactory packagedJavaAppLaunchMessageFactory,
                                    IElectronAppLaunchMessageFactory electronAppLaunchMessageFactory)
        {
            _webAppLaunchMessageFactory = webAppLaunchMessageFactory;
            _dotNetAppLaunchMessageFactory = dotNetAppLaunchMessageFactory;
            _javaAppLaunchMessageFactory = javaAppLaunchMessageFactory;
            _exeAppLaunchMessageFactory = exeAppLaunchMessageFactory;
            _desktopShellAppLaunchMessageFactory = desktopShellAppLaunchMessageFactory;
            _magnetoAppLaunchMessageFactory = magnetoAppLaunchMessageFactory;
            _magnetoBundleAppLaunchMessageFactory = magnetoBundleAppLaunchMessageFactory;
            _packagedJavaAppLaunchMessageFactory = packagedJavaAppLaunchMessageFactory;
            _electronAppLaunchMessageFactory = electronAppLaunchMessageFactory;
        }

        /// <summary>
        /// Returns the message from the matching per-kind factory, with AdditionalLaunchProgress
        /// possibly replaced. For a disallowed launch it throws instead of returning.
        /// </summary>
        public ILaunchMessage Create(ILaunchable launchable, LaunchParameters launchParameters)
        {
            // Only the parameters are checked here; launchable is dereferenced for logging
            // straight after, so a null launchable fails there.
            Argument.RequireNotNull(launchParameters, nameof(launchParameters));

            // The doubled braces are format escapes, so the parameters are written inside literal
            // braces, as in "with parameters {...}", using their ToString output.
            Log.InfoFormat("Creating launch message for app '{0}' with parameters {{{1}}}", launchable.AppKey,
                           launchParameters);

            // Known restriction reasons give a RestrictedEnvironmentException with a specific
            // message; any other or missing reason falls through to a generic
            // InsufficientPermissionsException, so a disallowed launch never reaches dispatch.
            if (!launchable.AllowLaunch)
            {
                // The restriction reason is nullable; when it has no value, the switch is skipped
                // and the generic permission exception below is thrown.
                if (launchable.LaunchRestrictionReason.HasValue)
                {
                    // The switch has no default branch, so an unlisted reason leaves the switch
                    // and reaches the generic throw below.
                    switch (launchable.LaunchRestrictionReason.Value)
                    {
                        case LaunchRestrictionReason.NotAllowedInCurrentEnvironment:
                            // Names the app by display name and runtime type, and ties the refusal
                            // to the /ExtAppsOnly switch.
                            throw new RestrictedEnvironmentException("Cannot launch '" + launchable.Name +
                                                                     "' of type " + launchable.GetType().Name +
                                                                     " because /ExtAppsOnly specified");
                        case LaunchRestrictionReason.NotInstalled:
                            // Reports an external app missing from the current environment, again
                            // giving its name and runtime type.
                            throw new RestrictedEnvironmentException("Cannot launch external app '" + launchable.Name +
                                                                     "' of type " + launchable.GetType().Name +
                                                                     " because it is not installed in the current environment");
                        case LaunchRestrictionReason.Requrires64BitOS:
                            // Unlike the two cases above, this message identifies the app by
                            // AppKey rather than Name. The enum member is used as spelled.
                            throw new RestrictedEnvironmentException("Application '" + launchable.AppKey +
                                                                     "' could not be launched since it requires 64-Bit Operating System");
                    }
                }

                // Common exit for every refused launch that did not match one of the three
                // specific reasons above.
                throw new InsufficientPermissionsException("Application '" + launchable.AppKey +
                                                           "' could not be launched. Launch is not permitted");
            }

            // Each app kind maps to exactly one factory; adding a kind means adding a factory and
            // a handler here.
            var launchMessage = launchable.Dispatch<ILaunchMessage>(
                webApp => _webAppLaunchMessageFactory.Create(webApp, launchParameters),
                dotNetApp => _dotNetAppLaunchMessageFactory.Create(dotNetApp, launchParameters),
                javaApp => _javaAppLaunchMessageFactory.Create(javaApp, launchParameters),
                exeApp => _exeAppLaunchMessageFactory.Create(exeApp, launchParameters),
                desktopShellApp => _desktopShellAppLaunchMessageFactory.Create(desktopShellApp, launchParameters),
                magnetoApp => _magnetoAppLaunchMessageFactory.Create(magnetoApp, launchParameters),
                magnetoBundleApp => _magnetoBundleAppLaunchMessageFactory.Create(magnetoBundleApp, launchParameters),
                packagedJavaApp => _packagedJavaAppLaunchMessageFactory.Create(packagedJavaApp, launchParameters),
                electronApp => _electronAppLaunchMessageFactory.Create(electronApp, launchParameters));

            // Set after creation so a null value in the parameters leaves whatever the created
            // message already holds.
            if (launchParameters.AdditionalLaunchProgress != null)
            {
                // Replaces whatever the per-kind factory set, because the caller's reporter takes
                // precedence when one is supplied.
                launchMessage.AdditionalLaunchProgress = launchParameters.AdditionalLaunchProgress;
            }

            // The result is whatever the chosen factory built; no extra check on it is made here.
            return launchMessage;
        }

        /// <summary>
        /// A single logger shared by all instances, used only for the info line written when Create
        /// starts.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<LaunchMessageFactory>();

        /// <summary>
        /// Each field below is assigned once in the constructor and only read in Create's Dispatch
        /// handlers.
        /// </summary>
        private readonly IWebAppLaunchMessageFactory _webAppLaunchMessageFactory;
        private readonly IDotNetAppLaunchMessageFactory _dotNetAppLaunchMessageFactory;
        private readonly IJavaAppLaunchMessageFactory _javaAppLaunchMessageFactory;
        private readonly IExeAppLaunchMessageFactory _exeAppLaunchMessageFactory;
        private readonly IDesktopShellAppLaunchMessageFactory _desktopShellAppLaunchMessageFactory;
        private readonly IMagnetoAppLaunchMessageFactory _magnetoAppLaunchMessageFactory;
        private readonly IMagnetoBundleAppLaunchMessageFactory _magnetoBundleAppLaunchMessageFactory;
        private readonly IPackagedJavaAppLaunchMessageFactory _packagedJavaAppLaunchMessageFactory;
        private readonly IElectronAppLaunchMessageFactory _electronAppLaunchMessageFactory;
    }
}
