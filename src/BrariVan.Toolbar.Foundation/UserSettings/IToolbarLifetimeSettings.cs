/*
 * Describes one toolbar run: its session id, start and close times, why it ended and whether that
 * should be reported, plus enums for running state and numbered shutdown and restart reasons.
 */
using System;

namespace BrariVan.Toolbar.Foundation.UserSettings
{
    public interface IToolbarLifetimeSettings
    {
        Guid SessionId { get; }
        DateTime CloseDate { get; }
        DateTime StartTime { get; }
        /// <summary>
        /// Crash is the zero value, so null is what tells an unrecorded reason apart from Crash.
        /// </summary>
        ShutdownReason? ShutdownReason { get; }
        bool ShouldReportEvent { get; }
        bool Crushed { get; }
    }

    /// <summary>
    /// IsStopped is the zero value and so the default.
    /// </summary>
    public enum ToolbarRunningState
    {
        IsStopped,
        IsRunning,
        IsCrashed
    }

    /// <summary>
    /// Members up to ShutdownOnUserRejectionOfGeneralTermsAndConditionsOnStartup take implicit
    /// values 0 to 15, and explicit numbering resumes at 16, so all values run unbroken from 0 to
    /// 40; inserting a member among the implicit ones would shift their numbers and make the last
    /// one equal 16.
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
        ShutdownRequestedFromToolbarPlexusApi = 16,
        ShutdownRequestedFromMagnetoAutomationApi = 17,
        ShutdownBecauseErrorOccuredDuringProxyInitializationStartupStep = 18,
        ShutdownOnUserChooseExitOnLayoutSelection = 19,

        UnhandledException = 20,
        TerminationSignal = 21,
        /// <summary>
        /// Restart reasons occupy 22 to 31.
        /// </summary>
        RestartFromToolbarGearMenu = 22,
        RestartUserChooseOnCutOff = 23,
        RestartUserConfirmedAfterMissionControlCrashed = 24,
        RestartUserChooseOnPandoraAsMainUiCrashed = 25,
        RestartByExitCodePandoraAsMainUiCrashed = 26,
        RestartUserClickedOnToolbarUpdateNotification = 27,
        RestartBecauseOfGradualUpdateOnAuthenticationStep = 28,
        RestartWithNewRequiredToolbarVersion = 29,
        RestartAfterUserChangedProxySettings = 30,
        RestartRequestedFromToolbarPlexusApi = 31,

        /// <summary>
        /// Lite shutdown reasons occupy 32 to 39.
        /// </summary>
        LiteShutdownAfterAllAppsHaveBeenClosed = 32,
        LiteShutdownOnCutOff = 33,
        LiteShutdownWhenUserChooseToCloseToolbarOnReauthentication = 34,
        LiteShutdownWhenUserDidntReloginOnReauthentication = 35,
        LiteShutdownBecauseErrorOccuredDuringReauthentication = 36,
        LiteShutdownOnUserCancelledStartup = 37,
        LiteShutdownOnUserRejectionOfGeneralTermsAndConditionsOnStartup = 38,
        LiteShutdownOnParentProcessExit = 39,
        FeatureBranchSwitch = 40,

    }
}
