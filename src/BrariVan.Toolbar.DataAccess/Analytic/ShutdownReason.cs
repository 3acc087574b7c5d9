/*
 * Lists the reasons the toolbar can stop or restart, as a single enum grouped by name prefix into
 * full shutdowns, restarts, lite shutdowns and two reasons reported on their own.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so Crash is the default value and
    /// inserting or reordering a member renumbers every member after it.
    /// </summary>
    public enum ShutdownReason
    {
        Crash,
        UnhandledCrash,
        ShutdownFromToolbarTrayMenu,
        ShutdownRequestedFromMagneto,
        ShutdownFromToolbarMainWindowWithKeyModifiers,
        ShutdownOnUserCanceledAuthenticationStep,
        ShutdownOnUserChooseCloseOnSessionExpiration,
        ShutdownOnUserCanceledReloginOnSessionExpiration,
        ShutdownUserChooseOnCutOff,
        ShutdownUserChooseOnPandoraAsMainUiCrashed,
        ShutdownByExitCodePandoraAsMainUiCrashed,
        ShutdownOnUserCancelledToolbarStartup,
        ShutdownBecauseNetFrameworkIsNotFound,
        ShutdownBecauseOsVersionIsNotSupported,
        ShutdownOnSystemSessionEnding,
        ShutdownOnUserRejectionOfGeneralTermsAndConditionsOnStartup,
        ShutdownRequestedFromToolbarPlexusApi,
        ShutdownRequestedFromMagnetoAutomationApi,
        ShutdownBecauseErrorOccuredDuringProxyInitializationStartupStep,
        ShutdownOnUserChooseExitOnLayoutSelection,
        UnhandledException,
        TerminationSignal,

        /// <summary>
        /// Restart reasons continue the numbering from TerminationSignal (21), because blank lines
        /// do not reset it, so RestartFromToolbarGearMenu is 22 and
        /// RestartRequestedFromToolbarPlexusApi is 31.
        /// </summary>
        RestartFromToolbarGearMenu,
        RestartUserChooseOnCutOff,
        RestartUserConfirmedAfterMissionControlCrashed,
        RestartUserChooseOnPandoraAsMainUiCrashed,
        RestartByExitCodePandoraAsMainUiCrashed,
        RestartUserClickedOnToolbarUpdateNotification,
        RestartBecauseOfGradualUpdateOnAuthenticationStep,
        RestartWithNewRequiredToolbarVersion,
        RestartAfterUserChangedProxySettings,
        RestartRequestedFromToolbarPlexusApi,

        /// <summary>
        /// Lite shutdown reasons run from 32 here to 39 for LiteShutdownOnParentProcessExit.
        /// </summary>
        LiteShutdownAfterAllAppsHaveBeenClosed,
        LiteShutdownOnCutOff,
        LiteShutdownWhenUserChooseToCloseToolbarOnReauthentication,
        LiteShutdownWhenUserDidntReloginOnReauthentication,
        LiteShutdownBecauseErrorOccuredDuringReauthentication,
        LiteShutdownOnUserCancelledStartup,
        LiteShutdownOnUserRejectionOfGeneralTermsAndConditionsOnStartup,
        LiteShutdownOnParentProcessExit,

        /// <summary>
        /// The close event (MISService/CloseEvent) reports these two as their own shutdown type.
        /// </summary>
        UserRequest,
        /// <summary>
        /// As the last member this takes 41, after UserRequest at 40.
        /// </summary>
        AlreadyAnotherInstanceRunning,
    }
}
