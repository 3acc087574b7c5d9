/*
 * Holds a fixed, ordered step plan for each kind of startup or launch and hands it to the progress
 * mediator. Each PlannedStep gives a step a whole-number share of the bar and a duration in
 * milliseconds. The mediator finds the reported step by its first match in the plan and places its
 * start at the sum of the shares before it. It then either scales a reported percentage into that
 * share or animates across it over the duration. The order of each array therefore decides where
 * every step sits on the bar, and changing one step's share moves every step after it.
 */
using System.Collections.Generic;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    /// <summary>
    /// Gives one step its share of the whole bar and how long the bar animates across it when no
    /// real percentage is reported.
    /// </summary>
    internal class PlannedStep
    {
        /// <summary>
        /// Milliseconds defaults to 0, and the mediator treats a zero duration as already elapsed.
        /// A step built without a time therefore jumps straight to its end on the first timer tick
        /// instead of animating.
        /// </summary>
        public PlannedStep(ProgressStep progressStep, int percentage, int milliseconds = 0)
        {
            // The properties have private setters and are set only here, so a step's values stay
            // fixed once the static plan arrays are built.
            ProgressStep = progressStep;
            Percentage = percentage;
            Milliseconds = milliseconds;
        }

        /// <summary>
        /// Used as the lookup key: the mediator takes the first step whose value equals the
        /// reported step, so only the first entry counts if a step appears twice in one plan. A
        /// reported step missing from the plan is logged as an error and never reaches the bar or
        /// the status text.
        /// </summary>
        public ProgressStep ProgressStep { get; private set; }

        /// <summary>
        /// Whole percentage points of the full bar. With a reported percentage the mediator adds
        /// Percentage * reported / 100 using integer division, so a 5 point step reported at 50%
        /// adds 2.
        /// </summary>
        public int Percentage { get; private set; }

        /// <summary>
        /// Read only when a report carries no percentage. The bar then moves linearly from the
        /// step's start to its end over this time, ticking every 100 ms, and holds at the end if
        /// the step runs longer.
        /// </summary>
        public int Milliseconds { get; private set; }
    }

    /// <summary>
    /// Maps each progress type to its fixed step plan; an unknown type throws.
    /// </summary>
    internal class PlannedStepsFactory : IPlannedStepsFactory
    {
        /// <summary>
        /// Returns the shared static arrays, so callers must not modify them.
        /// </summary>
        public IEnumerable<PlannedStep> Create(ProgressType progressType)
        {
            // Each call returns the same static array for a given type rather than a new one; the
            // mediator copies the sequence into its own array with ToArray before using it.
            switch (progressType)
            {
                // In the toolbar startup plan the update steps start at 10, DataBaseCheck sits at
                // 66, and Terminating sits at 100 with no share of its own.
                case ProgressType.ToolbarStartup:
                    return ToolbarStartupSteps;
                // Here the download step starts at 10+0+10+5=25 and spans 45, so a reported 50%
                // places the bar at 25 + 45 * 50 / 100 = 47.
                case ProgressType.DotNetAppLaunch:
                    return DotNetAppLaunchSteps;
                case ProgressType.ElectronAppLaunch:
                    return ElectronAppLaunchSteps;
                case ProgressType.JavaAppLaunch:
                    return JavaAppLaunchSteps;
                // PackagedJavaLaunch gets its own array whose entries match JavaAppLaunchSteps.
                // Both use the runtime steps of the Electron plan, but they give the runtime
                // download a 1000 ms animation where the Electron plan has none.
                case ProgressType.PackagedJavaLaunch:
                    return PackagedJavaAppLaunchSteps;
                case ProgressType.WebAppLaunch:
                    return WebAppLaunchSteps;
                // The lite plan has no update steps and no terms-and-conditions step, so any such
                // step reported during a lite startup is not found and is only logged.
                case ProgressType.ToolbarLiteStartup:
                    return ToolbarLiteStartupSteps;
                case ProgressType.DesktopShellAppLaunch:
                    return DesktopShellAppLaunchSteps;
                // The exe plan has three steps, so ShellExecutingApp starts at 20 and, with no
                // reported percentage, animates to 100 over 10 seconds.
                case ProgressType.ExeAppLaunch:
                    return ExeAppLaunchSteps;
                // Authentication uses one step, so a report of KeyFromMetadataLoading starts the
                // bar at 0, and any other reported step is not in this plan.
                case ProgressType.Authentication:
                        return AuthenticationLaunchSteps;
                // This plan gives DesktopShellCheckingForUpdate, DesktopShellDownloadingNewUpdate
                // and DesktopShellIntegrationInstallingNewUpdate no share. Reports of them keep
                // the bar at 60, the sum of the shares before them, until
                // DesktopShellIntegrationLoadingPackage moves it toward 75.
                case ProgressType.DesktopShellWebAppLaunch:
                    return DesktopShellWebAppLaunchSteps;
                default:
                    // Any value without a case throws here, so a new progress type needs both a
                    // case and a plan before it can be used.
                    throw new System.ArgumentOutOfRangeException(nameof(progressType));
                }
        }

        /// <summary>
        /// Percentages in each plan add up to 100. A step's start is the sum of the steps before
        /// it; here ShellExecutingApp starts at 10+0+10+5+45+10=80 and ends at 100.
        /// </summary>
        private static readonly PlannedStep[] DotNetAppLaunchSteps =
        {
            new PlannedStep(ProgressStep.LaunchCheckingTermsAndConditions, 10, 1000),
            new PlannedStep(ProgressStep.ExeAuthenticating, 0, 0),
            new PlannedStep(ProgressStep.LaunchCheckingForUpdate, 10, 1000),
            new PlannedStep(ProgressStep.VerifyingUpdate, 5, 0),
            new PlannedStep(ProgressStep.LaunchDownloadingUpdate, 45, 0),
            new PlannedStep(ProgressStep.LaunchInstallingUpdate, 10, 1000),
            new PlannedStep(ProgressStep.ShellExecutingApp, 20, 10000),
        };

        /// <summary>
        /// Electron launches first check and install the runtime and then the app itself; both
        /// downloads have no timed animation and rely on reported percentages.
        /// </summary>
        private static readonly PlannedStep[] ElectronAppLaunchSteps =
        {
            new PlannedStep(ProgressStep.LaunchCheckingTermsAndConditions, 5, 1000),
            new PlannedStep(ProgressStep.ExeAuthenticating, 0, 0),
            new PlannedStep(ProgressStep.ElectronRuntimeCheckingForRuntimeUpdate, 5, 1000),
            new PlannedStep(ProgressStep.ElectronRuntimeDownloadingNewRuntime, 40, 0),
            new PlannedStep(ProgressStep.ElectronRuntimeInstallingNewRuntime, 10, 5000),
            new PlannedStep(ProgressStep.LaunchCheckingForUpdate, 5, 1000),
            new PlannedStep(ProgressStep.VerifyingUpdate, 5, 0),
            new PlannedStep(ProgressStep.LaunchDownloadingUpdate, 15, 0),
            new PlannedStep(ProgressStep.LaunchInstallingUpdate, 5, 1000),
            new PlannedStep(ProgressStep.ShellExecutingApp, 10, 5000),
        };

        /// <summary>
        /// Sums to 20+0+80=100.
        /// </summary>
        private static readonly PlannedStep[] ExeAppLaunchSteps =
        {
            new PlannedStep(ProgressStep.LaunchCheckingTermsAndConditions, 20, 1000),
            new PlannedStep(ProgressStep.ExeAuthenticating, 0, 0),
            new PlannedStep(ProgressStep.ShellExecutingApp, 80, 10000),
        };

        /// <summary>
        /// The web plan sums to 10+0+20+0+35+10+5+20=100.
        /// </summary>
        private static readonly PlannedStep[] WebAppLaunchSteps =
        {
            new PlannedStep(ProgressStep.LaunchCheckingTermsAndConditions, 10, 1000),
            new PlannedStep(ProgressStep.ExeAuthenticating, 0, 0),
            new PlannedStep(ProgressStep.KeyFromMetadataLoading, 20, 7000),
            new PlannedStep(ProgressStep.CefUpdaterInstallingEmbeddedWebApp, 0, 0),
            new PlannedStep(ProgressStep.WebUpdaterVerifyingPackage, 35, 0),
            new PlannedStep(ProgressStep.ActiveXInstallerInstallingEmbeddedWebApp, 10, 3000),
            new PlannedStep(ProgressStep.LightweightPopupInstallerInstallingEmbeddedWebApp, 5, 1000),
            new PlannedStep(ProgressStep.ShellExecutingApp, 20, 7000),
        };

        /// <summary>
        /// Identical to PackagedJavaAppLaunchSteps; a change to one usually needs the same change
        /// in the other.
        /// </summary>
        private static readonly PlannedStep[] JavaAppLaunchSteps =
        {
            new PlannedStep(ProgressStep.LaunchCheckingTermsAndConditions, 5, 1000),
            new PlannedStep(ProgressStep.ExeAuthenticating, 0, 0),
            new PlannedStep(ProgressStep.ElectronRuntimeCheckingForRuntimeUpdate, 5, 1000),
            new PlannedStep(ProgressStep.ElectronRuntimeDownloadingNewRuntime, 35, 1000),
            new PlannedStep(ProgressStep.ElectronRuntimeInstallingNewRuntime, 5, 1000),
            new PlannedStep(ProgressStep.LaunchCheckingForUpdate, 5, 1000),
            new PlannedStep(ProgressStep.VerifyingUpdate, 5, 0),
            new PlannedStep(ProgressStep.LaunchDownloadingUpdate, 25, 0),
            new PlannedStep(ProgressStep.LaunchInstallingUpdate, 5, 1000),
            new PlannedStep(ProgressStep.ShellExecutingApp, 10, 5000),
        };

        /// <summary>
        /// The runtime download here starts at 5+0+5=10 and spans 35. A reported 40% gives 10 + 35
        /// * 40 / 100 = 24, while a report with no percentage animates the bar from 10 to 45 over
        /// 1000 ms.
        /// </summary>
        private static readonly PlannedStep[] PackagedJavaAppLaunchSteps =
        {
            new PlannedStep(ProgressStep.LaunchCheckingTermsAndConditions, 5, 1000),
            new PlannedStep(ProgressStep.ExeAuthenticating, 0, 0),
            new PlannedStep(ProgressStep.ElectronRuntimeCheckingForRuntimeUpdate, 5, 1000),
            new PlannedStep(ProgressStep.ElectronRuntimeDownloadingNewRuntime, 35, 1000),
            new PlannedStep(ProgressStep.ElectronRuntimeInstallingNewRuntime, 5, 1000),
            new PlannedStep(ProgressStep.LaunchCheckingForUpdate, 5, 1000),
            new PlannedStep(ProgressStep.VerifyingUpdate, 5, 0),
            new PlannedStep(ProgressStep.LaunchDownloadingUpdate, 25, 0),
            new PlannedStep(ProgressStep.LaunchInstallingUpdate, 5, 1000),
            new PlannedStep(ProgressStep.ShellExecutingApp, 10, 5000),
        };

        /// <summary>
        /// DesktopShellDownloadingNewUpdate has no share, so the bar stays at 10 until
        /// LaunchCheckingForUpdate.
        /// </summary>
        private static readonly PlannedStep[] DesktopShellAppLaunchSteps =
        {
            new PlannedStep(ProgressStep.LaunchCheckingTermsAndConditions, 5, 1000),
            new PlannedStep(ProgressStep.ExeAuthenticating, 0, 0),
            new PlannedStep(ProgressStep.DesktopShellCheckingForUpdate, 5, 1000),
            new PlannedStep(ProgressStep.DesktopShellDownloadingNewUpdate, 0, 0),

            new PlannedStep(ProgressStep.LaunchCheckingForUpdate, 5, 1000),
            new PlannedStep(ProgressStep.VerifyingUpdate, 5, 0),
            new PlannedStep(ProgressStep.LaunchDownloadingUpdate, 45, 0),
            new PlannedStep(ProgressStep.LaunchInstallingUpdate, 5, 1000),
            new PlannedStep(ProgressStep.ShellExecutingApp, 30, 3000),
        };

        /// <summary>
        /// Begins with a zero share waiting step, so the bar stays at 0 while the session restart
        /// is awaited.
        /// </summary>
        private static readonly PlannedStep[] DesktopShellWebAppLaunchSteps =
        {
            new PlannedStep(ProgressStep.DesktopShellAppUpdatingEmbeddedWebApp, 0, 0),
            new PlannedStep(ProgressStep.LaunchCheckingTermsAndConditions, 5, 1000),
            new PlannedStep(ProgressStep.ExeAuthenticating, 0, 0),
            new PlannedStep(ProgressStep.KeyFromMetadataLoading, 10, 7000),
            new PlannedStep(ProgressStep.CefUpdaterInstallingEmbeddedWebApp, 0, 0),
            new PlannedStep(ProgressStep.WebUpdaterVerifyingPackage, 30, 0),
            new PlannedStep(ProgressStep.ActiveXInstallerInstallingEmbeddedWebApp, 10, 3000),
            new PlannedStep(ProgressStep.LightweightPopupInstallerInstallingEmbeddedWebApp, 5, 1000),
            new PlannedStep(ProgressStep.DesktopShellCheckingForUpdate, 0, 0),
            new PlannedStep(ProgressStep.DesktopShellDownloadingNewUpdate, 0, 0),
            new PlannedStep(ProgressStep.DesktopShellIntegrationInstallingNewUpdate, 0, 0),
            new PlannedStep(ProgressStep.DesktopShellIntegrationLoadingPackage, 15, 0),
            new PlannedStep(ProgressStep.DesktopShellIntegrationIntegrating, 5, 1000),
            new PlannedStep(ProgressStep.DesktopShellIntegrationAwaitingNomination, 5, 1000),
            new PlannedStep(ProgressStep.ShellExecutingApp, 15, 10000),
        };

        /// <summary>
        /// Sums to 100 across startup. A step with 0% and a long duration, such as DataBaseCheck,
        /// holds the bar still for that time.
        /// </summary>
        private static readonly PlannedStep[] ToolbarStartupSteps =
        {
            new PlannedStep(ProgressStep.Initializing, 5, 500),
            new PlannedStep(ProgressStep.LoadingConfiguration, 0, 0),
            new PlannedStep(ProgressStep.ConnectingToServer, 5, 1000),
            new PlannedStep(ProgressStep.LaunchCheckingForUpdate, 0, 0),
            new PlannedStep(ProgressStep.VerifyingUpdate, 2, 0),
            new PlannedStep(ProgressStep.LaunchDownloadingUpdate, 9, 0),
            new PlannedStep(ProgressStep.LaunchInstallingUpdate, 5, 1000),
            new PlannedStep(ProgressStep.LoadingTermsOfUse, 5, 1000),
            new PlannedStep(ProgressStep.KeyFromMetadataLoading, 12, 4000),
            new PlannedStep(ProgressStep.LoadingPreferences, 3, 1000),
            new PlannedStep(ProgressStep.LoadingFeatureFlags, 3, 0),
            new PlannedStep(ProgressStep.LoadingFunctionalityItems, 5, 1000),
            new PlannedStep(ProgressStep.InitializingCIDP, 5, 1000),
            new PlannedStep(ProgressStep.LoadingIcons, 5, 1000),
            new PlannedStep(ProgressStep.EulaCheck, 2, 1000),
            new PlannedStep(ProgressStep.DataBaseCheck, 0, 10000),
            new PlannedStep(ProgressStep.AutobahnInteropInstallingNewUpdate, 0, 0),
            new PlannedStep(ProgressStep.AutobahnInteropLoadingPackage, 8, 0),
            new PlannedStep(ProgressStep.AutobahnInteropStarting, 4, 1500),
            new PlannedStep(ProgressStep.AutobahnInteropInitializing, 3, 1500),
            new PlannedStep(ProgressStep.ShellExecutingApp, 4, 4000),
            new PlannedStep(ProgressStep.DesktopShellIntegrationInstallingNewUpdate, 0, 0),
            new PlannedStep(ProgressStep.DesktopShellIntegrationLoadingPackage, 7, 0),
            new PlannedStep(ProgressStep.DesktopShellIntegrationIntegrating, 3, 500),
            new PlannedStep(ProgressStep.DesktopShellIntegrationAwaitingNomination, 5, 3000),
            new PlannedStep(ProgressStep.Terminating, 0, 0),
        };

        /// <summary>
        /// Shorter startup plan: 5+5+25+10+5+20+7+3+10+10=100.
        /// </summary>
        private static readonly PlannedStep[] ToolbarLiteStartupSteps =
        {
            new PlannedStep(ProgressStep.Initializing, 5, 200),
            new PlannedStep(ProgressStep.LoadingConfiguration, 5, 200),
            new PlannedStep(ProgressStep.KeyFromMetadataLoading, 25, 2000),
            new PlannedStep(ProgressStep.LoadingFunctionalityItems, 10, 2000),
            new PlannedStep(ProgressStep.InitializingSynapse, 5, 2000),
            new PlannedStep(ProgressStep.LoadingIcons, 20, 10000),
            new PlannedStep(ProgressStep.LoadingPreferences, 7, 500),
            new PlannedStep(ProgressStep.LoadingFeatureFlags, 3, 200),
            new PlannedStep(ProgressStep.EulaCheck, 10, 500),
            new PlannedStep(ProgressStep.DesktopShellIntegrationAwaitingNomination, 10, 1000),
        };
        /// <summary>
        /// A single step covering the whole bar over 3.5 seconds.
        /// </summary>
        private static readonly PlannedStep[] AuthenticationLaunchSteps =
        {
            new PlannedStep(ProgressStep.KeyFromMetadataLoading, 100, 3500),
        };
    }
}
