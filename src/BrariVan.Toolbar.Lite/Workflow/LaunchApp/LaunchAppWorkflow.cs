/*
 * Drives app launches in Lite in two steps. LaunchFirstApp hands the startup command line to the
 * launcher. LaunchNextApp handles the arguments of a later instance, first renewing authentication
 * from them unless told not to. Both pass the raw argument array to the launcher, and only
 * reauthentication parses it.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Lite.Services.AppLauncher;
using BrariVan.Toolbar.Lite.Services.Authentication;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;

namespace BrariVan.Toolbar.Lite.Workflow.LaunchApp
{
    /// <summary>
    /// Launches the apps named on Lite's own command line once startup is done, and those a later
    /// instance hands on; a later instance's SAML (its "ngl.saml=" argument) first renews the session.
    /// </summary>
    internal sealed class LaunchAppWorkflow : ILaunchAppWorkflow
    {
        private static readonly ILog Log = LogManager.GetLogger<LaunchAppWorkflow>();
        private readonly IStartupParametersProvider _startupParametersProvider;
        /// <summary>
        /// The parser and the authentication service are resolved through their factories each time
        /// LaunchNextApp reauthenticates, not when this workflow is built.
        /// </summary>
        private readonly Func<ILiteCommandLineParametersParser> _parserFactory;
        private readonly Func<IAuthenticationService> _authenticationServiceFactory;
        private readonly IAppLauncherService _appLauncherService;

        public LaunchAppWorkflow(
            IStartupParametersProvider startupParametersProvider,
            Func<ILiteCommandLineParametersParser> parserFactory,
            Func<IAuthenticationService> authenticationServiceFactory,
            IAppLauncherService appLauncherService)
        {
            _startupParametersProvider = startupParametersProvider;
            _parserFactory = parserFactory;
            _authenticationServiceFactory = authenticationServiceFactory;
            _appLauncherService = appLauncherService;
        }

        public Task LaunchFirstApp()
        {
            Log.Info("Launching apps requested on the command line");
            return _appLauncherService.LaunchAsync(_startupParametersProvider.StartupParameters.CommandLineArguments);
        }

        public async Task LaunchNextApp(string[] args, bool reauthenticate = true)
        {
            // Callers pass false when no new session is needed; the arguments are then not parsed
            // at all.
            if (reauthenticate)
            {
                var arguments = _parserFactory().Parse(args);
                // This is awaited before launching, so the next instance's apps start only after
                // the session is renewed; if reauthentication throws, nothing is launched.
                await _authenticationServiceFactory().ReauthenticateWithProvidedArguments(arguments, useSamlFromCmdArgs: true);
            }

            Log.Info("Launching apps requested by the next instance");
            await _appLauncherService.LaunchAsync(args);
        }
    }
}
