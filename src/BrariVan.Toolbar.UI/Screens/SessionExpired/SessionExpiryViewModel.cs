/*
 * Runs the session-expired dialog. The constructor gathers the apps to list from the running
 * narrow-session applications plus the apps the expiry state marks expired, filters them and
 * builds the first message. After that, each background relogin state flips
 * ShowReloginNotification and rebuilds the message text and title. The dialog closes with true
 * when the expiry state confirms a restart. Close is the single exit for both buttons and that
 * event, and it drops both subscriptions before passing the result to the base dialog.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.Foundation.UI.Dialogs;
using System;
using System.Linq;
using System.Windows.Input;

namespace BrariVan.Toolbar.UI.Screens.SessionExpired
{
    /// <summary>
    /// Session-expired dialog model. It lists the affected apps and switches its text while a
    /// background re-login runs.
    /// </summary>
    [ManualRegistration]
    internal sealed class SessionExpiryViewModel : DialogViewModelBase, ISessionExpiryViewModel
    {
        private readonly ISessionExpiryState _sessionExpiryState;
        private readonly IDisposable _anchor;
        private readonly string _maskedUserid;
        private ILaunchable[] _apps;
        private string _appsMessage;
        private string _appsMessageTitle;
        private bool _showReloginNotification;

        public SessionExpiryViewModel(IRunningApplicationRepository runningApplicationRepository, ISessionExpiryState sessionExpiryState, string maskedUserId)
        {
            _sessionExpiryState = sessionExpiryState;
            _maskedUserid = maskedUserId;
            // Both subscriptions are released in Close; a dialog that is never closed keeps them
            // alive.
            _anchor = _sessionExpiryState.ReloginState.Subscribe(OnBackgroundReloginStateChanged);
            _sessionExpiryState.SessionRestartConfirmed += OnSessionRestartConfirmed;

            // Passes false, which the dialog factory turns into CloseToolbar. RestartCommand
            // passes true, which becomes RestartSession.
            CloseCommand = new ActionCommand(() => Close(false));
            RestartCommand = new ActionCommand(() => Close(true));
            // Union drops apps that are both running and marked expired, so each one is listed
            // once.
            Apps = runningApplicationRepository
                .GetNarrowSessionApplications()
                .Select(x => x.Launchable)
                .Union(_sessionExpiryState.ExpiredApps)
                .Where(ApplicationShouldBeShownOnSessionExpirationScreen)
                .ToArray();
            // Builds the text from the current ShowReloginNotification value. If no relogin
            // callback has set it yet, it is false, so the dialog opens with the log-in wording.
            UpdateAppsMessage();
        }

        public override string Title => "Autobahn";

        public override Theme Theme => Theme.Light;

        public override WindowButtons WindowButtons => WindowButtons.None;

        public override bool IsTopMost => true;

        public ILaunchable[] Apps
        {
            get => _apps;
            private set
            {
                // Arrays compare by reference here, so a new array with the same contents still
                // raises a change notification.
                if (Equals(value, _apps))
                {
                    return;
                }

                _apps = value;
                OnPropertyChanged(nameof(Apps));
            }
        }

        public string AppsMessage
        {
            get => _appsMessage;
            private set
            {
                // Strings compare by value, so rebuilding the same text for an unchanged state
                // raises no notification.
                if (value == _appsMessage)
                {
                    return;
                }

                _appsMessage = value;
                OnPropertyChanged(nameof(AppsMessage));
            }
        }

        public string AppsMessageTitle
        {
            get => _appsMessageTitle;
            private set
            {
                if (value == _appsMessageTitle)
                {
                    return;
                }

                _appsMessageTitle = value;
                OnPropertyChanged(nameof(AppsMessageTitle));
            }
        }

        public bool ShowReloginNotification
        {
            get => _showReloginNotification;
            private set
            {
                if (value == _showReloginNotification)
                {
                    return;
                }

                _showReloginNotification = value;
                OnPropertyChanged(nameof(ShowReloginNotification));
            }
        }

        public ICommand CloseCommand { get; }

        public ICommand RestartCommand { get; }

        /// <summary>
        /// Called by the buttons and by a confirmed restart. A second call disposes and
        /// unsubscribes again before reaching the base.
        /// </summary>
        public override void Close(bool? result)
        {
            // Stops relogin callbacks, so the message text no longer changes once the dialog is
            // closing.
            _anchor.Dispose();
            _sessionExpiryState.SessionRestartConfirmed -= OnSessionRestartConfirmed;
            base.Close(result);
        }

        private bool ApplicationShouldBeShownOnSessionExpirationScreen(ILaunchable application)
        {
            // Hidden apps still show when they are web apps.
            if (WellKnownAppKeys.ShouldNotBeOnSessionExpirationScreen(application.AppKey) && !application.IsWebApp)
            {
                return false;
            }

            // This check applies whatever the result of the first check, so a desktop service is
            // dropped even if it is a web app.
            if (application is IToolbarApp toolbarApp && toolbarApp.IsDesktopService)
            {
                return false;
            }

            return true;
        }

        private void OnBackgroundReloginStateChanged(BackgroundReloginState state)
        {
            switch (state)
            {
                case BackgroundReloginState.Completed:
                    // Only Completed switches to the restart notice. Started and Cancelled both
                    // fall back to the log-in wording.
                    ShowReloginNotification = true;
                    break;

                case BackgroundReloginState.Cancelled:
                case BackgroundReloginState.Started:
                    ShowReloginNotification = false;
                    break;

                default:
                    // Any other relogin state throws inside the subscriber callback.
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            UpdateAppsMessage();
        }

        /// <summary>
        /// Two texts: a plain logout asking the user to log in, or a notice that a restart is in
        /// progress once the user service has refreshed.
        /// </summary>
        private void UpdateAppsMessage()
        {
            // The masked user id is inserted as given. The trailing line break puts the
            // instruction on its own line below this sentence.
            var sessionExpiredMsg = $"Your account, {_maskedUserid}, has been logged out due to security reasons." + "\r\n";

            if (!ShowReloginNotification)
            {
                var expiredApps = "Please click the Log in button to continue using Autobahn.";
                AppsMessage = sessionExpiredMsg + expiredApps;
                AppsMessageTitle = "Autobahn session timed out";
            }
            else
            {
                // This branch needs no separate variable because the instruction is fixed. Only
                // the title and second line differ from the log-in case.
                AppsMessage = sessionExpiredMsg + "Please wait while Toolbar restarts your session.";
                AppsMessageTitle = $"Restarting Session";
            }
        }

        private void OnSessionRestartConfirmed()
        {
            // Gives the same result as pressing the restart button, so ShowSessionExpiredDialog
            // returns RestartSession.
            Close(true);
        }
    }
}
