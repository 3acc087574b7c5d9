/*
 * Maps each launch progress step to the fixed English text shown on the splash screen by lookup in
 * one dictionary, which is built for each converter instance. Several steps share the same text,
 * so the text alone does not identify the step. A step missing from the map is rejected with
 * NotSupportedException rather than given a fallback. ProgressStatusConverter lets that exception
 * through, and ProgressMediator catches and logs it, so the bar and status keep their previous
 * values for that report.
 */
using System;
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    internal class ProgressStepConverter : IConverter<ProgressStep, string>
    {
        /// <summary>
        /// The collection initializer calls Add for each pair, so listing a step twice throws
        /// ArgumentException when the converter is constructed. A new enum member must get an entry
        /// here, or every report for it fails conversion.
        /// </summary>
        private readonly Dictionary<ProgressStep, string> _map = new Dictionary<ProgressStep, string>
        {
            { ProgressStep.LaunchCheckingTermsAndConditions, "Checking application Terms and Conditions"},
            { ProgressStep.ExeAuthenticating, "Authenticating"},
            { ProgressStep.LaunchCheckingForUpdate, "Checking for update"},
            { ProgressStep.LaunchDownloadingUpdate, "Downloading latest version"},
            { ProgressStep.LaunchInstallingUpdate, "Installing latest version"},
            { ProgressStep.VerifyingUpdate, "Verifying package"},
            { ProgressStep.ShellExecutingApp, "Loading application"},
            { ProgressStep.ElectronRuntimeCheckingForRuntimeUpdate, "Checking for runtime update"},
            { ProgressStep.ElectronRuntimeDownloadingNewRuntime, "Downloading runtime"},
            { ProgressStep.ElectronRuntimeInstallingNewRuntime, "Installing latest runtime version"},
            { ProgressStep.CefUpdaterInstallingEmbeddedWebApp, "Updating web components"},
            { ProgressStep.WebUpdaterVerifyingPackage,"Updating web components"},
            { ProgressStep.ActiveXInstallerInstallingEmbeddedWebApp, "Installing web components"},
            { ProgressStep.LightweightPopupInstallerInstallingEmbeddedWebApp, "Loading web components"},
            { ProgressStep.DesktopShellCheckingForUpdate, "Checking application bundle Terms and Conditions"},
            { ProgressStep.DesktopShellDownloadingNewUpdate, "Authenticating"},
            { ProgressStep.DesktopShellAppUpdatingEmbeddedWebApp, "Waiting for LanriTia session restart" },
        
            { ProgressStep.Initializing, "Initializing"},
            { ProgressStep.LoadingConfiguration, "Loading configuration"},
            { ProgressStep.ConnectingToServer, "Connecting to server"},
            { ProgressStep.LoadingTermsOfUse, "Completing installation"},
            { ProgressStep.KeyFromMetadataLoading, "Authenticating"},
            { ProgressStep.LoadingFunctionalityItems, "Loading list of apps"},
            { ProgressStep.InitializingCIDP, "Initializing CIDP"},
            { ProgressStep.InitializingSynapse, "Initializing applications icons cache"},
            { ProgressStep.EulaCheck, "Checking Terms and Conditions"},
            { ProgressStep.DataBaseCheck, "Checking WebView2 Runtime Installed"},
            { ProgressStep.Terminating, "Restarting Toolbar" },
            { ProgressStep.LoadingPreferences, "Loading preferences"},
            { ProgressStep.LoadingFeatureFlags, "Loading feature flags"},
            { ProgressStep.DesktopShellIntegrationInstallingNewUpdate, "Updating desktop components"},
            { ProgressStep.DesktopShellIntegrationLoadingPackage, "Updating desktop components"},
            { ProgressStep.DesktopShellIntegrationIntegrating, "Loading desktop components"},
            { ProgressStep.DesktopShellIntegrationAwaitingNomination, "Loading desktop components"},
            { ProgressStep.AutobahnInteropInstallingNewUpdate, "Updating interop components"},
            { ProgressStep.AutobahnInteropLoadingPackage, "Updating interop components"},
            { ProgressStep.AutobahnInteropStarting, "Installing interop components"},
            { ProgressStep.AutobahnInteropInitializing, "Initializing interop components"},
            { ProgressStep.LoadingIcons,"Initializing interop components"},
            { ProgressStep.WindowsCertificateCheck, "Checking connectivity"},
        };

        /// <summary>
        /// TryGetValue turns a missing key into a NotSupportedException whose message names the
        /// step, for example "ProgressStep.Initializing not supported" if that entry were removed.
        /// An enum value without a name appears as its number.
        /// </summary>
        public string Convert(ProgressStep value)
        {
            string result;
            if (!_map.TryGetValue(value, out result))
            {
                throw new NotSupportedException("ProgressStep." + value + " not supported");
            }
            return result;
        }
    }
}
