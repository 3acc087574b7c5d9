/*
 * Builds the command line for a browser host process. It starts from the common launch parameters
 * for the engine's host app key, with a fresh GUID and an engine-specific log folder. It then sets
 * the service and callback addresses and lets the caller add or override entries. The dictionary
 * is rendered together with any custom parameters, and raw switches are appended afterwards:
 * certificate-related ones when /IgnoreCertificateErrors is given, free text from a preference,
 * and --disable-gpu-compositing under the DPI and Windows conditions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.CommandLine;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.Model.SystemInformation;
using BrariVan.Toolbar.Foundation.Native;

namespace BrariVan.Toolbar.WebApps
{
    internal sealed class WebBrowserHostLaunchParametersProvider : IWebBrowserHostLaunchParametersProvider
    {
        /// <summary>
        /// Preference whose string value is appended to the command line verbatim.
        /// </summary>
        private const string AdditionalArgsPreferenceKey = "Toolbar/Chromium/AdditionalCommandLineArguments";

        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly ICommandLineParametersProvider _commandLineParametersProvider;
        private readonly IFeatureFlagManager _featureFlagManager;
        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IPreferencesManager _preferenceManager;
        private readonly IOSVersionService _osVersionService;
        private readonly IDpiService _dpiService;

        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostLaunchParametersProvider>();

        public WebBrowserHostLaunchParametersProvider(IToolbarDirectoriesProvider toolbarDirectoriesProvider, ICommandLineParametersProvider commandLineParametersProvider, IFeatureFlagManager featureFlagManager,
                                                      ICommandLineArguments commandLineArguments, IPreferencesManager preferenceManager, IOSVersionService osVersionService, IDpiService dpiService)
        {
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _commandLineParametersProvider = commandLineParametersProvider;
            _featureFlagManager = featureFlagManager;
            _commandLineArguments = commandLineArguments;
            _preferenceManager = preferenceManager;
            _osVersionService = osVersionService;
            _dpiService = dpiService;
        }


        public async Task<string> CreateCommandLineArguments(BrowserEngineDescriptor engineDescriptor, Action<Dictionary<string, string>>? addParametersAction = null, string? customParameters = null)
        {
            var hostAppKey = WebBrowserHostAppKeyMapper.GetHostAppKey(engineDescriptor.Type, true);
            var logDirectory = GetLogDirectory(engineDescriptor);
            // Each call generates a new GUID, so two launches of the same engine get different
            // values for that argument.
            var parameters = await _commandLineParametersProvider.CreateLaunchParameters(hostAppKey, AppType.Web, Guid.NewGuid().ToString(), null, logDirectory);

            // These overwrite any values from the common parameters. They are the same addresses
            // the cache uses as its key and the factory opens its callback service on.
            parameters["/ServiceHost.Address"] = WebBrowserServiceAddresses.GetHostAddress(engineDescriptor);
            parameters["/ServiceHost.CallbackAddress"] = WebBrowserServiceAddresses.GetCallbackAddress(engineDescriptor);

            // Runs after the addresses are set, so the caller's action can override them as well
            // as add entries.
            addParametersAction?.Invoke(parameters);

            var commandLine = CommandLineParametersHelper.ToCommandLine(parameters, customParameters);

            if (_commandLineArguments.IgnoreCertificateErrors)
            {
                Log.Warn("Adding additional arguments because /IgnoreCertificateErrors flag is specified in command line:  --ignore-certificate-errors --disable-web-security --allow-file-access-from-files --user-data-dir=\"/tmp/chrome_dev_session\"");
                // Appended to the rendered string rather than to the dictionary, so
                // addParametersAction cannot see or remove these switches.
                commandLine += " --ignore-certificate-errors --disable-web-security --allow-file-access-from-files --user-data-dir=\"/tmp/chrome_dev_session\"";
            }

            // Defaults to an empty string, so a missing preference adds nothing.
            var additionalArgs = await _preferenceManager.GetValueAsync(AdditionalArgsPreferenceKey, string.Empty).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(additionalArgs))
            {
                Log.Info("Adding additional arguments specified in preferences: " + additionalArgs);
                // Appended as-is after a single space, without parsing or deduplication against
                // earlier switches.
                commandLine = commandLine + " " + additionalArgs;
            }

            // This switch is added only when the DPI is not the default and Windows is at least
            // 10; both conditions must hold.
            if (_dpiService.IsMachineWithNonDefaultDpi() && _osVersionService.Description.Version >= OSVersion.Windows10)
            {
                Log.Warn("Adding '--disable-gpu-compositing' flag to fix dpi-related glitches");
                commandLine += " --disable-gpu-compositing";
            }

            return commandLine;
        }


        private string GetLogDirectory(BrowserEngineDescriptor browserEngineDescriptor)
        {
            // Chromium gets a folder per engine id, while WebView2 and every other type share a
            // fixed subfolder of the toolbar log directory. For example, any type other than
            // Chromium and WebView2 logs under "IE".
            if (browserEngineDescriptor.Type == BrowserEngineType.Chromium)
            {
                return _toolbarDirectoriesProvider.GetChromiumLogFolder(browserEngineDescriptor.Id);
            }

            if (browserEngineDescriptor.Type == BrowserEngineType.WebView2)
            {
                return Path.Combine(_toolbarDirectoriesProvider.ToolbarLogDirectory, "WebView2");
            }

            return Path.Combine(_toolbarDirectoriesProvider.ToolbarLogDirectory, "IE");
        }
    }
}
