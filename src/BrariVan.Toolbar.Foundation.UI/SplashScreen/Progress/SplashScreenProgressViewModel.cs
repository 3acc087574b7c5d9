/*
 * Backs the splash screen's progress display. Progress reports go to a mediator created for this
 * view model, and the percentage only ever rises. A pause for user input can temporarily replace
 * the status text and supplies a hint button's text and action. Pausing and resuming both happen
 * on the main context, and the disposable returned by a pause clears only that pause.
 */
namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    using System;
    using System.Reactive.Disposables;
    using System.Windows.Input;

    using Applications.Contracts;
    using Common;
    using Common.Commands;
    using Dialogs.SplashScreen;
    using Dialogs.SplashScreen.Login;
    using DataAccess.Analytic;
    using Model;
    using Threading;
    using Workspaces;

    using global::Common.Logging;

    public class SplashScreenProgressViewModel : NotifyPropertyChanged, ISplashScreenProgressViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger<SplashScreenProgressViewModel>();

        private int _progressPercentage;
        private string _status;
        private readonly ActionCommand _buttonCommand;
        private LoadingProgressUserInputWaiting _userInputWaiting;

        internal SplashScreenProgressViewModel(IProgressMediatorFactory progressMediatorFactory, ProgressInfo progressInfo, LoginMode loginMode, ILaunchable app)
        {
            // The mediator receives this instance, and Report forwards every status to it.
            ProgressMediator = progressMediatorFactory.Create(progressInfo, this);
            ProgressInfo = progressInfo;
            ShowApplicationInfo = app != null;
            // The hint command is enabled only while a pause is active and has an action.
            _buttonCommand = new ActionCommand(HintButtonClicked, () => UserInputWaiting?.HintButtonAction != null);
        }

        public ICommand HintButtonCommand => _buttonCommand;

        public ProgressInfo ProgressInfo { get; }

        public bool ShowApplicationInfo { get; }

        public int ProgressPercentage
        {
            get => _progressPercentage;
            set
            {
                if (value == _progressPercentage)
                {
                    return;
                }
                // Lower values are ignored so the bar never moves back: after 40, setting 30 keeps
                // 40 and raises no change.
                if (value > _progressPercentage)
                {
                    _progressPercentage = value;
                    OnPropertyChanged(nameof(ProgressPercentage));
                }
            }
        }

        public string Status
        {
            // While paused, the pause's notification text wins over the stored status, even for a
            // status set after the pause began. A null notification text falls back to the status.
            get => _userInputWaiting?.NotificationText ?? _status;
            set
            {
                if (value == _status)
                {
                    return;
                }

                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public ILaunchProgress ProgressMediator { get; }

        public string HintButtonText => _userInputWaiting?.HintButtonText;

        private LoadingProgressUserInputWaiting UserInputWaiting
        {
            get => _userInputWaiting;
            set
            {
                if (Equals(value, _userInputWaiting))
                {
                    return;
                }

                // Each change refreshes every property derived from the pause, as well as the
                // command's enabled state.
                _userInputWaiting = value;
                OnPropertyChanged(nameof(UserInputWaiting));
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(HintButtonText));
                _buttonCommand.RaiseCanExecuteChanged();
            }
        }

        public void Close()
        {
            Log.Info("User closed window");
        }

        public IDisposable PauseForUserInput(string notificationText, string hintButtonText, Action hintButtonAction)
        {
            LoadingProgressUserInputWaiting userInputWaiting = new LoadingProgressUserInputWaiting(notificationText, hintButtonText, hintButtonAction);

            // The pause is applied on the main context, and the task is kept so that disposal can
            // wait for it.
            var initTask = TaskHelper.RunInMainContext(() => { UserInputWaiting = userInputWaiting; });

            return new ActionDisposable(() => TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(async () =>
            {
                // Waiting for the set first means a quick dispose cannot run before the pause is
                // applied, which would otherwise leave the pause in place.
                await initTask;

                // reset the user input waiting only if it is still this instance
                if (ReferenceEquals(userInputWaiting, UserInputWaiting))
                {
                    UserInputWaiting = null;
                }
            }), Log, "Exception while disposing waiting for user input"));
        }

        public void Report(IProgressStatus value)
        {
            ProgressMediator.Report(value);
        }

        private void HintButtonClicked()
        {
            // Does nothing when no pause is active.
            _userInputWaiting?.HintButtonAction();
        }
    }
}
