/*
 * Names each distinct message the toolbar can show a user, one enum member per message, so callers
 * pick a message by value rather than by text. Members carry no explicit numbers, so each takes
 * the next integer in declaration order, starting at 0.
 */
namespace BrariVan.Toolbar.Foundation.UI.UserMessageService
{
    /// <summary>
    /// Denotes an unique usermessage
    /// </summary>
    public enum UserMessageType
    {
        /// <summary>
        /// As the first member it has value 0, which is also the default of any UserMessageType
        /// field or variable that is never assigned.
        /// </summary>
        ConfirmationOnCloseToolbar,
        ConfirmationOnCloseToolbarSecondary,
        ConfirmationOnReLoginForSecondaryAccount,
        ConfirmationOnCloseToolbarInsteadOfRelogin,
        ConfirmationOnDeleteLocation,
        ConfirmationOnDeleteAllLocation,
        ConfirmationOnDeleteSecondaryLogin,
        ConfirmationToRestartToolbar,
        /// <summary>
        /// Values are not grouped by kind: the Confirmation-prefixed members above run 0 to 7, but
        /// RestartMissionControlConfirmation further down is 58, so a numeric range check cannot
        /// pick out one kind.
        /// </summary>
        ErrorOnShowAppInfo,
        ErrorOnShowAppMarket,
        ErrorOnShowSearchApp,
        ErrorOnRefreshApps,
        ErrorOnLaunchApp,
        ErrorOnLaunchAppGeneric,
        ErrorOnLaunchAppWithCustomRecommendation,
        ErrorOnLaunchAppDueInsufficientDiskSpace,
        InsufficientPermissionsOnLaunchApp,
        InsufficientPermissionsOnSecondaryLaunchApp,
        RestrictedEnvironmentOnLaunchApp,
        PossibleAppInstallationError,
        ErrorOnToolbarStartup,
        ErrorOnToolbarStartupInsufficientDiskSpace,
        MissingLocationArgument,
        ErrorOnAddAppToFavorites,
        ErrorOnRemoveAppFromFavorites,
        ErrorOnSaveProxySettings,
        ErrorOnUriHandling,
        ErrorOnShowConnectivityReport,
        ErrorOnCopyConnectivityReportForEmail,
        ErrorWebBrowserHostTerminated,
        ErrorOnWebSsoLessApplicationStartup,
        ErrorOnAcceptSharedLayout,
        GeneralTermsConditionsRejected,
        ErrorUnhandledException,
        SendingLogs,
        SuccessOnSendLogs,
        ErrorOnSendLogs,
        ErrorOnUpdateInsufficientDiskSpace,
        ErrorOnFileDownloadInsufficientDiskSpace,
        ErrorInsufficientDiskSpace,
        ErrorToolbarNotUpdated,
        RepairingApp,
        RemovingApp,
        RepairAppIsRunning,
        RemoveAppIsRunning,
        SuccessOnAppRepair,
        ErrorOnRepairApp,
        ErrorOnRemoveApp,
        ProxySettingsAppliedOnRestart,
        TestingConnection,
        TestingConnectionSuccess,
        TestingConnectionFailed,
        TestMigrationUninstallMessage,
        TestMigrationInstallMessage,
        ErrorOnRelogin,
        LaunchedFromClassic,
        SynapseHostHasCrashed,
        SupportChatHasBeenTerminated,
        RestartMissionControlConfirmation,
        ShuttingDown,
        OSNotSupported,
        OSComingToEndOfSupport,
        NetFramework462OrHigherIsNotInstalled,
        NetFramework472OrHigherIsNotInstalled,
        PackageAutoRepairFailed,
        CorruptedLayoutDetected,
        MissingAreaToAppMappingsOnChange,
        MissingAreaToAppMappingsOnSave,
        RestartingMissionControl,
        ToolbarMigrationUninstallFailed,
        ErrorHandleBrowserClick,
        ConnectivityErrorOnToolbarStartup,
        /// <summary>
        /// Last member, value 72. New members belong after it, with a comma added here, because
        /// inserting one earlier shifts the value of every member below it.
        /// </summary>
        ErrorOnAcceptingOrRejectingTerm
    }
}
