/*
 * Turns a UserMessageType and optional parameters into a UserMessage, then hands it to the
 * injected IMessageBoxService to display. The static CreateMessage switch is the catalogue of
 * captions, titles, body texts, icons, button labels and feedback links. GetMessage takes a fresh
 * entry from that catalogue and calls Format with the caller's parameters. The Show overloads pass
 * the message to the service and await its PopupResult; those that take a CancellationToken hook
 * into the dialog the service creates so it closes when the token is cancelled. ShowAndForget
 * displays without awaiting anything, and FormatErrorMessage builds the shared wording of most
 * error bodies.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox;

namespace BrariVan.Toolbar.Foundation.UI.UserMessageService
{
    /// <summary>
    /// Implements service to show user friendly messages for various kind of outcomes.
    /// </summary>
    public class UserMessageService : IUserMessageService
    {
        /// <summary>
        /// The only instance state. It is assigned once in the constructor and used by every
        /// instance member that displays something, while CreateMessage and the FormatErrorMessage
        /// helpers are static and never touch it.
        /// </summary>
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// The message box service arrives by constructor injection, and this is the only
        /// constructor, so every instance is built with this dependency.
        /// </summary>
        public UserMessageService(IMessageBoxService messageBoxService)
        {
            // The shared Argument helper checks the service before the field is assigned, so the
            // check happens at construction and not on the first Show call; nameof passes the
            // parameter name as declared.
            Argument.RequireNotNull(messageBoxService, nameof(messageBoxService));
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// The shortest overload, with no placement and no cancellation. It forwards to the full
        /// overload with a null WindowStartupLocation and CancellationToken.None. None can never be
        /// cancelled, so registering on it never runs the close callback and the dialog stays open
        /// until the user answers it.
        /// </summary>
        public async Task<PopupResult?> Show(UserMessageType userMessageType, params object[] parameters)
        {
            return await Show(userMessageType, null, CancellationToken.None, parameters);
        }

        /// <summary>
        /// Same as the previous overload, but the caller can cancel. Placement is left null and
        /// reaches the message box service unchanged.
        /// </summary>
        public async Task<PopupResult?> Show(UserMessageType userMessageType, CancellationToken cancellationToken, params object[] parameters)
        {
            return await Show(userMessageType, null, cancellationToken, parameters);
        }

        /// <summary>
        /// The full overload that the two above delegate to. It builds and formats the message from
        /// the catalogue, asks the service to show it with the given placement, and passes a
        /// callback that receives the dialog so cancellation can close it. For example, a
        /// TestingConnection dialog shown with a token that the caller later cancels closes itself
        /// with null instead of waiting for its Cancel button.
        /// </summary>
        public async Task<PopupResult?> Show(UserMessageType userMessageType, WindowStartupLocation? windowStartupLocation, CancellationToken cancellationToken, params object[] parameters)
        {
            // An unknown type makes CreateMessage throw ArgumentOutOfRangeException here, before
            // any dialog is requested from the service.
            var message = GetMessage(userMessageType, parameters);
            // The service invokes the third argument with the dialog it creates. The token
            // registration is made inside this callback because it is the only place where this
            // class can reach the dialog instance.
            var task = _messageBoxService.Show(message, windowStartupLocation, dialog => {
                // If the token is already cancelled when Register is called, CancellationToken
                // runs the callback at once on the registering thread, so the dialog is closed as
                // soon as it is handed over.
                cancellationToken.Register(() => {
                    // Null is the value passed on cancellation, which matches the nullable
                    // PopupResult? this method returns. Callers that check which button was
                    // pressed should therefore be ready for null.
                    dialog.Close(null);
                });
            });
            // Awaiting the service's task yields the result the dialog is resolved with, whether
            // that comes from a button or from the cancellation close above.
            return await task;
        }

        /// <summary>
        /// Shows a message the caller has already built, for example with GetMessage or
        /// CreateMessage. It uses the service's single-argument overload, with no placement and no
        /// cancellation hook.
        /// </summary>
        public async Task<PopupResult?> Show(UserMessage message)
        {
            return await _messageBoxService.Show(message);
        }

        /// <summary>
        /// A variant for prebuilt messages that supports cancellation. The message is shown as
        /// given and Format is not called here, so any placeholders must already be filled by the
        /// caller. Placement is an optional trailing parameter here, while in the type-based
        /// overload it comes before the token.
        /// </summary>
        public async Task<PopupResult?> Show(UserMessage message, CancellationToken cancellationToken, WindowStartupLocation? windowStartupLocation = null)
        {
            // Uses the same close-on-cancel callback as the type-based overload. A token that is
            // never cancelled leaves the dialog open until the user closes it.
            var task = _messageBoxService.Show(message, windowStartupLocation, dialog => {
                cancellationToken.Register(() => {
                    dialog.Close(null);
                });
            });
            return await task;
        }

        /// <summary>
        /// Builds the message exactly as GetMessage does and hands it to the service without
        /// receiving a task. The caller gets no PopupResult and cannot cancel the dialog, so the
        /// pressed button is never reported back.
        /// </summary>
        public void ShowAndForget(UserMessageType userMessageType, params object[] parameters)
        {
            var message = GetMessage(userMessageType, parameters);
            // The service call is not awaited, and nothing from it is returned to the caller.
            _messageBoxService.ShowAndForget(message);
        }

        /// <summary>
        /// Public so that callers can build a formatted message and pass it to the UserMessage
        /// overloads of Show, for example to combine a cancellation token with a specific
        /// placement.
        /// </summary>
        public UserMessage GetMessage(UserMessageType userMessageType, params object[] parameters)
        {
            // CreateMessage returns a new instance on every call, so formatting it here changes no
            // shared state, and two calls with different parameters do not interfere with each
            // other.
            var message= CreateMessage(userMessageType);
            // Applies the caller's parameters to this instance, and the same instance is returned
            // below. The catalogue texts carry numbered placeholders such as {0} and {1} for them;
            // ErrorOnRemoveApp, for example, expects one parameter.
            message.Format(parameters);
            return message;
        }

        /// <summary>
        /// A static catalogue that maps each UserMessageType to a new UserMessage. Positional calls
        /// pass, in order, a caption, a title, the body, an icon, a description, the primary and
        /// secondary button texts, two boolean flags and the FeedbackLinks. The named arguments in
        /// some cases confirm the description and button positions, and those cases leave the
        /// remaining parameters at their declared defaults. A null secondary text appears wherever
        /// only one button label is given.
        /// </summary>
        public static UserMessage CreateMessage(UserMessageType userMessageType)
        {
            // Any value without a case reaches the default branch and throws. Adding a member to
            // UserMessageType without a matching case here therefore fails the first time that
            // member is requested.
            switch (userMessageType)
            {
                // The confirmation entries pair a primary action with a Cancel-style secondary
                // button. The description argument records when each message is displayed.
                case UserMessageType.ConfirmationOnCloseToolbar:
                    return new UserMessage("Autobahn", "Shut Down Autobahn", "You are about to shut down Autobahn FX. How do you want to proceed?", FeedbackIcon.Question, "Displayed to end user when he closes Toolbar. We will now really close all application (.NET and Java included) so we do not have to print the list of applications.", "Close Toolbar & All Apps", "Cancel", true, false, FeedbackLinks.None);

                case UserMessageType.ConfirmationOnCloseToolbarSecondary:
                    // Named arguments skip the two flags and FeedbackLinks, so those values come
                    // from the UserMessage constructor defaults instead of being written here.
                    return new UserMessage("Autobahn", "Do You Want to Close Secondary Apps?", "For security reasons your session has expired. To re authenticate your secondary applications, please log in.", FeedbackIcon.Question, description: "Displayed to end user when he closes Toolbar Secondary. We will now really close all secondary application (.NET and Java included).", primaryButtonText: "Close Secondary Apps", secondaryButtonText: "Cancel");

                case UserMessageType.ConfirmationOnReLoginForSecondaryAccount:
                    // The only entry with both flags set to true. {0} receives the account name
                    // shown in the body, and the \n in the text is an ordinary newline character.
                    return new UserMessage("Autobahn", "Secondary account session timed out", "Your account, {0}, has been logged out due to security reasons. \n Please click the Log in button to continue using Autobahn.", FeedbackIcon.DoorOpen, "Displayed to end user when his Web SSO session expires for secondary account.", "Log in", "Exit Secondary Account", true, true, FeedbackLinks.None);

                case UserMessageType.ConfirmationOnCloseToolbarInsteadOfRelogin:
                    return new UserMessage("Autobahn", "Close Toolbar & All Apps", "Are you sure you want to close Toolbar and all Autobahn applications?", FeedbackIcon.Question, description: "Displayed to end user when he chooses to close Toolbar on re-login confirmation (Session expiration)", primaryButtonText: "Yes", secondaryButtonText: "No");

                case UserMessageType.ConfirmationOnDeleteLocation:
                    // Takes two parameters: {0} is the configuration and {1} the app name, and
                    // each is wrapped in <Bold> tags.
                    return new UserMessage("Autobahn", "Do You Want to Delete The Launch Configuration?", "Are you sure you want to delete the <Bold>{0}</Bold> for the <Bold>{1}</Bold> App.", FeedbackIcon.Error, description: "Displayed to end user when he tries to remove custom configuration", primaryButtonText: "Delete", secondaryButtonText: "Cancel");

                case UserMessageType.ConfirmationOnDeleteAllLocation:
                    // Takes only one parameter, the app name; the phrase about all custom
                    // configurations is fixed text.
                    return new UserMessage("Autobahn", "Do You Want to Delete All custom Launch Configurations?", "Are you sure you want to delete <Bold>all custom configurations</Bold> for the <Bold>{0}</Bold> App.", FeedbackIcon.Error, description: "Displayed to end user when he tries to remove all custom configurations", primaryButtonText: "Delete", secondaryButtonText: "Cancel");

                case UserMessageType.ConfirmationOnDeleteSecondaryLogin:
                    return new UserMessage("Autobahn", "Do You Want to Delete Secondary Login?", "Are you sure you want to delete the <Bold>{0}</Bold> secondary Login?", FeedbackIcon.Error, description: "Displayed to end user when he tries to remove secondary login", primaryButtonText: "Delete", secondaryButtonText: "Cancel");

                case UserMessageType.ConfirmationToRestartToolbar:
                    return new UserMessage("Autobahn", "Restart Toolbar & All Running Apps", "Are you sure you want to restart Toolbar and all Autobahn applications?", FeedbackIcon.Question, "Displayed to end user when he clicked to restart Toolbar. We will close all application (.NET and Java included) so we do not have to print the list of applications.", "Restart Toolbar & All Apps", "Cancel", true, false, FeedbackLinks.None);

                case UserMessageType.GeneralTermsConditionsRejected:
                    // Neither button is a plain Cancel here. The primary text is Back and the
                    // secondary is Close Toolbar, so the returned result tells which way the user
                    // chose.
                    return new UserMessage("Autobahn", "Terms and Conditions", "To launch LanriTia you must accept the General Terms and Conditions. Please click Back to return to the General Terms and Conditions or Close Toolbar to exit LanriTia.", FeedbackIcon.Warning, "Displayed to end user when he rejects General T&Cs during Toolbar startup.", "Back", "Close Toolbar", false, false, FeedbackLinks.None);

                case UserMessageType.ProxySettingsAppliedOnRestart:
                    return new UserMessage("Autobahn", "Restart Required", "For the changes to proxy settings to take effect LanriTia must be restarted. Do you want to restart now?", FeedbackIcon.Question, "Asks user if they want to restart to apply proxy settings", "Restart", "Cancel", false, false, FeedbackLinks.None);

                case UserMessageType.TestingConnection:
                    // Loading-icon entries such as this one, SendingLogs, RepairingApp,
                    // RemovingApp and ShuttingDown put their only button text in the primary slot.
                    // They suit the overloads that take a CancellationToken, which let the caller
                    // close the dialog when the work ends.
                    return new UserMessage("Autobahn", "Testing Connection", "Please wait while we test your connection...", FeedbackIcon.Loading, "Dialog while currently testing connection", "Cancel", null, false, false, FeedbackLinks.None);

                case UserMessageType.TestingConnectionSuccess:
                    return new UserMessage("Autobahn", "Testing Connection Succeeded", "You were able to successfully connect to LanriTia Server.", FeedbackIcon.Success, "Shown when connection successful", "OK", null, false, false, FeedbackLinks.None);

                case UserMessageType.TestingConnectionFailed:
                    return new UserMessage("Autobahn", "Testing Connection Failed", "Please check your proxy settings and try again.", FeedbackIcon.Error, "Shown when connection failed", "OK", null, false, false, FeedbackLinks.None);

                case UserMessageType.SendingLogs:
                    // The description is string.Empty here, as in most error entries below. The
                    // TestMigration entries pass null instead.
                    return new UserMessage("Autobahn", "Sending Logs", "Please wait while your logs are uploaded to Northwind Group.", FeedbackIcon.Loading, string.Empty, "Cancel", null, false, false, FeedbackLinks.None);

                case UserMessageType.ErrorOnSendLogs:
                    // FormatErrorMessage("sending logs") yields "An error occurred while sending
                    // logs. Please try sending logs again and if the problem persists, contact
                    // your support representative." This entry offers OpenLastLogsArchive, where
                    // most errors offer SendOrOpenLogs.
                    return new UserMessage("Autobahn", "An Error Occurred: Send Logs Failed", FormatErrorMessage("sending logs"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.OpenLastLogsArchive | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.SuccessOnSendLogs:
                    return new UserMessage("Autobahn", "Logs Sent", "Logs have been successfully sent to Northwind Group.", FeedbackIcon.Success, "Displayed to end user when logs have been sent to the server.", "OK", null, false, false, FeedbackLinks.None);

                case UserMessageType.RepairingApp:
                    return new UserMessage("Autobahn", "Repairing App", "Please wait while the application is being repaired.", FeedbackIcon.Loading, string.Empty, "Cancel", null, false, false, FeedbackLinks.None);

                case UserMessageType.RemovingApp:
                    return new UserMessage("Autobahn", "Deleting App", "Please wait while the application is being deleted.", FeedbackIcon.Loading, string.Empty, "Cancel", null, false, false, FeedbackLinks.None);

                case UserMessageType.SuccessOnAppRepair:
                    // {0} is the application name, which Format takes from the parameters passed
                    // to GetMessage.
                    return new UserMessage("Autobahn", "App Repaired", "The application {0} has been successfully repaired.", FeedbackIcon.Success, "Message displayed to the end user when he repairs an app.", "OK", null, false, false, FeedbackLinks.None);

                case UserMessageType.ErrorOnRepairApp:
                    // The action text contains {0}, and FormatErrorMessage repeats the action, so
                    // the body holds {0} twice: "An error occurred while repairing the app {0}.
                    // Please try repairing the app {0} again ...". Both occurrences are filled
                    // from the one parameter.
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("repairing the app {0}"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat);

                case UserMessageType.RepairAppIsRunning:
                    // The primary button names the combined stop-and-repair action, and Cancel
                    // leaves the running app alone.
                    return new UserMessage("Autobahn", "App Running: Cannot Repair It", "The application {0} cannot be repaired while running. Do you want to shut down the application and continue repair process?", FeedbackIcon.Error, string.Empty, "Shutdown and Repair", "Cancel", false, false, FeedbackLinks.None);

                case UserMessageType.RemoveAppIsRunning:
                    return new UserMessage("Autobahn", "App Running: Cannot Delete It", "The application {0} cannot be deleted while running. Do you want to shut down the application and continue?", FeedbackIcon.Error, string.Empty, "Shutdown and Delete", "Cancel", false, false, FeedbackLinks.None);

                case UserMessageType.ErrorOnShowAppInfo:
                    // The text is held in a local variable before use. The result is the same as
                    // passing FormatErrorMessage inline, as the other error cases do.
                    var onShowAppInfoFormattedMessage = FormatErrorMessage("showing the information page for the {0} app");
                    return new UserMessage("Autobahn", "An Error Occurred", onShowAppInfoFormattedMessage, FeedbackIcon.Error, "Displayed to end user when he tries to open the info page for an app.", "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnShowAppMarket:
                    var onShowAppMarketFormattedMessage = FormatErrorMessage("opening the App Market");
                    return new UserMessage("Autobahn", "An Error Occurred", onShowAppMarketFormattedMessage, FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnShowSearchApp:
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("performing search"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnRefreshApps:
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("refreshing the list of applications"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnLaunchApp:
                    // The <Bold> tags are inside the action text, so the app name appears bold in
                    // both sentences of the generated body.
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("launching the <Bold>{0}</Bold> app"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnLaunchAppWithCustomRecommendation:
                    // Uses the two-argument helper, so the body becomes "An error occurred while
                    // launching the <Bold>{0}</Bold> app. {1}". The second parameter supplies the
                    // whole recommendation sentence in place of the standard retry advice.
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("launching the <Bold>{0}</Bold> app", "{1}"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.PossibleAppInstallationError:
                    // Fixed text without the retry sentence that FormatErrorMessage would add; it
                    // only names the app in {0}.
                    return new UserMessage("Autobahn", "An Error Occurred", "Cannot launch the <Bold>{0}</Bold> app as it appears not to be installed", FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnLaunchAppGeneric:
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("launching the app"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnLaunchAppDueInsufficientDiskSpace:
                    // The text contains no backslashes, so the @ prefix does not change its
                    // content. The apostrophe is a typographic one.
                    return new UserMessage("Autobahn", "An Error Occurred", @"You’re unable to launch the <Bold>{0}</Bold> app due to insufficient disk space. Please free up space on your disk and try again.", FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                // {0} - operation name, e.g. "start the required applications", "install the required runtime", etc
                case UserMessageType.ErrorInsufficientDiskSpace:
                    // Unlike the launch-specific variant above, this entry offers no
                    // SendOrOpenLogs link.
                    return new UserMessage("Autobahn", "An Error Occurred", @"You’re unable to {0} due to insufficient disk space. Please free up space on your disk and try again.", FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnUpdateInsufficientDiskSpace:
                    // Takes three parameters, and {0} is used three times. With "C:", 4 and 1.5,
                    // the last lines read "Required for installation: 4 GB" and "Available on C:
                    // drive: 1.5 GB". The GB unit is fixed text, so callers pass numbers already
                    // in gigabytes.
                    return new UserMessage("Autobahn", "An Error Occurred", @"Toolbar is unable to install the latest version due to insufficient space on your {0} drive. Please free up space on your {0} drive and the latest version will automatically launch on the next restart of Toolbar.<LineBreak/><LineBreak/>Required for installation: {1} GB<LineBreak/><LineBreak/>Available on {0} drive: {2} GB", FeedbackIcon.Warning, string.Empty, "OK", null, false, false, FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnFileDownloadInsufficientDiskSpace:
                    // Placeholder order differs from reading order: the file name is {3}, the
                    // fourth parameter, while {0} is the drive, {1} the file size and {2} the free
                    // space. No unit is appended, so sizes must arrive already formatted.
                    return new UserMessage("Autobahn", "An Error Occurred", @"The file {3} can't be downloaded due to insufficient space on your {0} drive. Please free up space and try again.<LineBreak/><LineBreak/>File size: {1}<LineBreak/><LineBreak/>Available on {0} drive: {2}", FeedbackIcon.Warning, string.Empty, "OK", null, false, false, FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorToolbarNotUpdated:
                    return new UserMessage("Autobahn", "An Error Occurred", @"An error occurred while checking for Toolbar update, Toolbar will not be updated and is continuing with old version. Restart after sometime for an update", FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.InsufficientPermissionsOnLaunchApp:
                    return new UserMessage("Autobahn", "You can not access this application", "You don't have permissions to access <Bold>{0}</Bold>. Please contact your Sales Representative or Support.", FeedbackIcon.Warning, "Displayed if an insufficient permissions error occurs while toolbar launches an application", "Close", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.InsufficientPermissionsOnSecondaryLaunchApp:
                    // The secondary-login variant adds {1} for the account. In the text it appears
                    // before the app name {0}, even though it is the second parameter.
                    return new UserMessage("Autobahn", "You can not access this application", "You ({1}) don't have permissions to access <Bold>{0}</Bold>. Please contact your Sales Representative or Support.", FeedbackIcon.Warning, "Displayed if an insufficient permissions error occurs while toolbar launches an application", "Close", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.RestrictedEnvironmentOnLaunchApp:
                    return new UserMessage("Autobahn", "Restricted Environment", "The <Bold>{0}</Bold> app cannot be launched on this PC", FeedbackIcon.Error, "Displayed if an app cannot be run on limited Citrix (but it is available on local PC for the same user)", "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnAddAppToFavorites:
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("adding the app {0} to favorites"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnRemoveAppFromFavorites:
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("removing the app {0} from favorites"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnRemoveApp:
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("removing the app {0}"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnSaveProxySettings:
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("saving proxy settings"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnRelogin:
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("authenticating"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnAcceptingOrRejectingTerm:
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("accepting or rejecting terms"), FeedbackIcon.Error, string.Empty, "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnUriHandling:
                    // {0} is the link that failed, placed inside escaped quotes and <Bold> tags.
                    return new UserMessage("Autobahn", "An Error Occurred", "An error occurred while opening link \"<Bold>{0}</Bold>\". Possibly the link has incorrect format.", FeedbackIcon.Error, "Displayed if an error occurs while toolbar handles a click to the custom link with 'autobahn:' scheme", "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorWebBrowserHostTerminated:
                    return new UserMessage("Autobahn", "An Error Occurred", @"Web browser engine has unexpectedly terminated. All the web apps rendered by the engine will close. Please try to open them again and if the problem persists, restart LanriTia or contact your support representative.", FeedbackIcon.Error, "Displayed if a web app host terminates", "OK", null, true, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ConnectivityErrorOnToolbarStartup:
                    // A two-button error: Show Settings is primary and Close Toolbar is secondary,
                    // so the result tells which of the two the user chose.
                    return new UserMessage("Autobahn", "An Error Occurred", @"LanriTia encountered a connectivity error. Do you want to review connectivity settings and try again?", FeedbackIcon.Error, "Displayed to end user if a connectivity error occurs on startup. User may select to show connectivity settings dialog or shutdown toolbar.", "Show Settings", "Close Toolbar", false, false, FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnShowConnectivityReport:
                    return new UserMessage("Autobahn", "An Error Occurred", @"Cannot show connectivity report. Please try again and if the problem persists, contact your support representative.", FeedbackIcon.Error, "Displayed to end user if a Show Report function failed on Connectivity Check screen", "OK", null, false, false, FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnCopyConnectivityReportForEmail:
                    return new UserMessage("Autobahn", "An Error Occurred", @"Cannot copy connectivity report for e-mail. Please try again and if the problem persists, contact your support representative.", FeedbackIcon.Error, "Displayed to end user if a Copy For E-mail function failed on Connectivity Check screen", "OK", null, false, false, FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnToolbarStartup:
                    // Only the startup entries and MissingLocationArgument include OpenSettings
                    // among their feedback links.
                    return new UserMessage("Autobahn", "An Error Occurred", FormatErrorMessage("starting Autobahn"), FeedbackIcon.Error, "Displayed to end user if a technical error occurs during Toolbar startup (connectivity issue, etc)", "OK", null, false, false, FeedbackLinks.OpenSettings | FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnToolbarStartupInsufficientDiskSpace:
                    return new UserMessage("Autobahn", "An Error Occurred", @"Toolbar failed to start due to insufficient disk space. Please free up space on your disk and try again.", FeedbackIcon.Error, "Displayed to end user if there is luck of disk space", "OK", null, false, false, FeedbackLinks.OpenSettings | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.MissingLocationArgument:
                    // The /Location argument name is fixed text, and a <LineBreak/> separates the
                    // problem from the instruction.
                    return new UserMessage("Autobahn", "An Error Occurred", @"Toolbar started without /Location key<LineBreak/>Please add /Location key with appropriate location to launch arguments or ask support for help", FeedbackIcon.Error, "Displayed to end user if the /Location argument is missing", "OK", null, false, false, FeedbackLinks.OpenSettings | FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorHandleBrowserClick:
                    return new UserMessage("Autobahn", "An Error Occurred", @"LanriTia encountered an error. Please try again and if the problem persists, restart LanriTia or contact your support representative.", FeedbackIcon.Error, "Displayed if an error occurs while toolbar handles a click in the embedded browser", "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorUnhandledException:
                    // Has the same body as ErrorHandleBrowserClick; only the description differs.
                    return new UserMessage("Autobahn", "An Error Occurred", @"LanriTia encountered an error. Please try again and if the problem persists, restart LanriTia or contact your support representative.", FeedbackIcon.Error, "Displayed if any uncatched exception occurs while Toolbar is running (could be any unhandled exception dev team forgot to cover with try/catch block)", "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ToolbarMigrationUninstallFailed:
                    return new UserMessage("Autobahn", "LanriTia Uninstall Failed", @"Uninstall will be aborted. Please try again and if the problem persists, restart LanriTia or contact your support representative.", FeedbackIcon.Error, "When uninstall of toolbar fails", "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.LaunchedFromClassic:
                    // Built by concatenation, and the pieces mix plain newline characters with
                    // <LineBreak/> tags. The numbered steps are part of the text itself.
                    return new UserMessage("Autobahn", "LanriTia Shortcut is Out Of Date", "This LanriTia shortcut is out of date\n" +
                        "<LineBreak/><LineBreak/>\n" +
                        "We recommend you take the follow steps to update this shortcut:<LineBreak/>\n" +
                        "1. Delete the shortcut just launched<LineBreak/>\n" +
                        "2. Go to Start Menu > All Programs > LanriTia folder<LineBreak/>\n" +
                        "3. Right click the LanriTia application > Copy<LineBreak/>\n" +
                        "4. Right click > Paste inside the desired folder", FeedbackIcon.Warning, "When Toolbar Next Gen is launched from Toolbar Classic or Launcher", "OK", null, false, false, FeedbackLinks.None);

                case UserMessageType.TestMigrationInstallMessage:
                    // The test entries use a different caption and a null description. This one
                    // has an empty body.
                    return new UserMessage("Toolbar Migrations", "Test Migration Installed", string.Empty, FeedbackIcon.Success, null, "Ok", null, false, false, FeedbackLinks.None);

                case UserMessageType.TestMigrationUninstallMessage:
                    // Success is the primary button and Failure the secondary, so the PopupResult
                    // tells which outcome was picked.
                    return new UserMessage("Toolbar Migrations", "Test Migration Being Uninstalled", "Choose the result of the uninstall?", FeedbackIcon.Success, null, "Success", "Failure", false, false, FeedbackLinks.None);

                case UserMessageType.SynapseHostHasCrashed:
                    return new UserMessage("Autobahn", "The Autobahn Interoperability Service is Down", "Some interactions between applications may not work correctly. Please restart LanriTia or contact your support representative.", FeedbackIcon.Error, "Displayed if an synapse host has been restarted.", "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.SupportChatHasBeenTerminated:
                    return new UserMessage("Autobahn", "An Error Occurred", "Support chat has unexpectedly terminated.", FeedbackIcon.Error, "Displayed if an support chat has been terminated.", "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnWebSsoLessApplicationStartup:
                    // {0}, the app name, appears in both the title and the body.
                    return new UserMessage("Autobahn", "{0} is Temporary Not Available", @"{0} app is currently unavailable because LanriTia cannot fully authenticate you at the moment. Please try again later.", FeedbackIcon.Error, "Displayed if an application without WebSSO less mode support was launched in WebSSO less mode", "OK", null, false, false, FeedbackLinks.OpenContacts);

                case UserMessageType.ErrorOnAcceptSharedLayout:
                    return new UserMessage("Autobahn", "Unable to Accept Shared Views", "Something went wrong so it's not possible to accept the shared views.", FeedbackIcon.Error, "", "OK", null, false, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.ShuttingDown:
                    // A loading dialog whose only button forces the shutdown rather than
                    // cancelling it.
                    return new UserMessage("Autobahn", "LanriTia is About to Shut Down", "Please wait while applications are saving preferences.", FeedbackIcon.Loading, "Displayed when Toolbar is about to shutdown and waiting for completion of prepare to shutdown invocation", "Force shut down", null, false, false, FeedbackLinks.None);

                case UserMessageType.OSNotSupported:
                    return new UserMessage("Autobahn", "Upgrade Required: Windows 10 or 11", "You cannot launch LanriTia because it requires Windows 10 or 11.", FeedbackIcon.Error, "Displayed when Toolbar is started on unsupported OS", "OK", null, false, false, FeedbackLinks.OpenContacts);

                case UserMessageType.OSComingToEndOfSupport:
                    // Shares its title and icon with OSNotSupported but offers no feedback links,
                    // and its body warns instead of saying that launch is blocked.
                    return new UserMessage("Autobahn", "Upgrade Required: Windows 10 or 11", "You are running LanriTia on an unsupported OS.<LineBreak/>After 2025, LanriTia will no longer work on this OS.<LineBreak/><LineBreak/>Please contact your local IT support to upgrade – at least Windows 10 is required, but Windows 11 is strongly recommended.", FeedbackIcon.Error, "Displayed when Toolbar is started on unsupported OS", "OK", null, false, false, FeedbackLinks.None);

                case UserMessageType.RestartMissionControlConfirmation:
                    // Restart is primary and Cancel secondary, with the first flag set to true, as
                    // in the other restart and shutdown confirmations.
                    return new UserMessage("Autobahn", "An Error Occurred", "Sorry, we ran into a problem and some apps were unexpectedly terminated. Apps may not work correctly, please restart Autobahn.", FeedbackIcon.Error, "Displayed if Magneto Mission Control crashed.", "Restart", "Cancel", true, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.RestartingMissionControl:
                    return new UserMessage("Autobahn", "Restarting Your Apps", "Please wait while the applications are being repaired.", FeedbackIcon.Loading, "Displayed when Magneto Mission Control is restarting.", "Cancel", null, false, false, FeedbackLinks.None);

                case UserMessageType.NetFramework462OrHigherIsNotInstalled:
                    return new UserMessage("Autobahn", "Upgrade Required: Microsoft .NET Framework 4.7.2 or later", "You cannot launch LanriTia because it requires Microsoft .NET Framework 4.7.2 or later.", FeedbackIcon.Error, "Upgrade Required: Microsoft .NET Framework 4.7.2 or later", "OK", null, false, false, FeedbackLinks.OpenContacts);

                case UserMessageType.NetFramework472OrHigherIsNotInstalled:
                    // Has the same title as the previous entry but offers no feedback links.
                    return new UserMessage("Autobahn", "Upgrade Required: Microsoft .NET Framework 4.7.2 or later", "You are running LanriTia on an unsupported version of Microsoft .NET Framework.<LineBreak/>After 2025, LanriTia will no longer work with this version of Microsoft .NET Framework.<LineBreak/><LineBreak/>Please contact your local IT support to upgrade – Microsoft .NET Framework 4.7.2 or later is required.", FeedbackIcon.Error, "Upgrade Required: Microsoft .NET Framework 4.7.2 or later", "OK", null, false, false, FeedbackLinks.None);

                case UserMessageType.PackageAutoRepairFailed:
                    // {0} in the title takes the app name. The primary button goes on with the
                    // launch, and the secondary button stops it.
                    return new UserMessage("Autobahn", "{0} is Broken", "The application appears to be corrupted. You can try to launch it anyway, or contact your support representative.", FeedbackIcon.Error, string.Empty, "Try to Launch Anyway", "Cancel Launch", true, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.ShowSupportChat | FeedbackLinks.OpenContacts);

                case UserMessageType.CorruptedLayoutDetected:
                    // {0} receives the text naming the corrupted views, placed between line
                    // breaks.
                    return new UserMessage("Autobahn", "Corrupted layout detected", @"Toolbar detected corrupted views in your layout:<LineBreak/>{0}.<LineBreak/><LineBreak/>Please ask support for help if you have any concerns.", FeedbackIcon.Warning, string.Empty, "OK", null, true, false, FeedbackLinks.ShowSupportChat|FeedbackLinks.OpenContacts);

                case UserMessageType.MissingAreaToAppMappingsOnChange:
                    // Both layout-mapping entries share their title, icon, flags and links. The
                    // OnChange text advises reloading the layout, while the OnSave text says the
                    // save was aborted.
                    return new UserMessage("Autobahn", "Missing Area To App Mappings", @"Inconsistent layout detected. Saving this layout may result in its corruption.<LineBreak/>It is advised to reload current layout to prevent losing further changes.<LineBreak/><LineBreak/>To help us diagnose the issue please send logs by clicking the button below and let us know at layout-support@mail.example", FeedbackIcon.Warning, string.Empty, "OK", null, true, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.OpenContacts);

                case UserMessageType.MissingAreaToAppMappingsOnSave:
                    return new UserMessage("Autobahn", "Missing Area To App Mappings", @"Toolbar attempted to save an inconsistent layout thus corrupting it. The operation was aborted to prevent corrupting the layout.<LineBreak/>It is advised to reload current layout to prevent losing further changes.<LineBreak/><LineBreak/>To help us diagnose the issue please send logs by clicking the button below and let us know at layout-support@mail.example", FeedbackIcon.Warning, string.Empty, "OK", null, true, false, FeedbackLinks.SendOrOpenLogs | FeedbackLinks.OpenContacts);

                default:
                    // nameof supplies the parameter name for the exception; the unmatched value
                    // itself is not included in it.
                    throw new System.ArgumentOutOfRangeException(nameof(userMessageType));
            }
        }

        /// <summary>
        /// The shared wording for most error bodies. The action phrase is inserted twice, once for
        /// what failed and once in the retry advice, so it must read correctly after both "while"
        /// and "try", as "refreshing the list of applications" does.
        /// </summary>
        private static string FormatErrorMessage(string actionDescription)
        {
            // Interpolation copies any braces in actionDescription literally, so {0} placeholders
            // remain in the result for Format to fill.
            return $"An error occurred while {actionDescription}. Please try {actionDescription} again and if the problem persists, contact your support representative.";
        }

        /// <summary>
        /// Replaces the retry advice with a recommendation chosen by the caller. When the
        /// recommendation is "{1}", the placeholder passes through and is later filled from the
        /// second parameter.
        /// </summary>
        private static string FormatErrorMessage(string actionDescription, string recommendation)
        {
            return $"An error occurred while {actionDescription}. {recommendation}";
        }
    }
}
