/*
 * Drives a loading-progress display. Report turns each progress status into notification text and
 * a percentage, and a status with no percentage switches the display to indeterminate.
 * PauseForUserInput temporarily replaces the text with a prompt and enables a hint button;
 * disposing the returned handle removes that prompt only if it is still the current one. Dispose
 * raises Close so the owner can shut the display.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Foundation.UI.Workspaces
{
    /// <summary>
    /// One pause request. No Equals override is shown, so instances compare by reference, which is
    /// how a disposed pause recognises whether it is still the active one.
    /// </summary>
    internal sealed class LoadingProgressUserInputWaiting
    {
        public LoadingProgressUserInputWaiting(string notificationText, string hintButtonText, Action hintButtonAction)
        {
            NotificationText = notificationText;
            HintButtonText = hintButtonText;
            HintButtonAction = hintButtonAction;
        }

        public string NotificationText { get; }
        public string HintButtonText { get; }
        public Action HintButtonAction { get; }
    }

    internal class LoadingProgressViewModel : ViewModelBase, ILoadingProgressViewModel, ISplashScreenProgressTracker
    {
        private static readonly ILog Log = LogManager.GetLogger<LoadingProgressViewModel>();

        /// <summary>
        /// Starts with an empty delegate so Dispose can raise it without a null check.
        /// </summary>
        public event Action Close = delegate { };

        private readonly IConverter<ProgressStep, string> _progressStepConverter;
        private readonly ActionCommand _buttonCommand;

        public LoadingProgressViewModel(IConverter<ProgressStep, string> progressStepConverter)
        {
            _progressStepConverter = progressStepConverter;
            // The button can execute only while a pause with a non-null action is active; the
            // UserInputWaiting setter calls RaiseCanExecuteChanged so the button re-reads this.
            _buttonCommand = new ActionCommand(HintButtonClicked, () => UserInputWaiting?.HintButtonAction != null);
        }

        public string Title
        {
            get => _title;
            set
            {
                if (value == _title)
                    return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public ImageSource Icon
        {
            get => _icon;
            set
            {
                if (Equals(value, _icon))
                    return;
                _icon = value;
                OnPropertyChanged();
            }
        }

        public bool IsInfinite
        {
            get => _isInfinite;
            private set
            {
                if (value == _isInfinite)
                    return;
                _isInfinite = value;
                OnPropertyChanged();
            }
        }

        private string _notificationText;
        private LoadingProgressUserInputWaiting _userInputWaiting;
        private string _title;
        private ImageSource _icon;
        private bool _isInfinite;
        private int _percentage;
        private IWindowContextReference _windowContext;

        /// <summary>
        /// A pause's prompt takes precedence over the last reported step text. When the pause is
        /// cleared, the step text is shown again without a new Report.
        /// </summary>
        public string NotificationText => UserInputWaiting?.NotificationText ?? _notificationText;

        public int Percentage
        {
            get => _percentage;
            private set
            {
                if (value == _percentage)
                    return;
                _percentage = value;
                OnPropertyChanged();
            }
        }

        private LoadingProgressUserInputWaiting UserInputWaiting
        {
            get => _userInputWaiting;
            // Setting this also notifies NotificationText and HintButtonText, which are derived
            // from it, and refreshes the button's enabled state.
            set
            {
                if (Equals(value, _userInputWaiting))
                    return;
                _userInputWaiting = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(NotificationText));
                OnPropertyChanged(nameof(HintButtonText));
                _buttonCommand.RaiseCanExecuteChanged();
            }
        }

        public string HintButtonText => UserInputWaiting?.HintButtonText;

        public ICommand HintButtonCommand => _buttonCommand;

        public IWindowContextReference WindowContext
        {
            get => _windowContext;

            private set
            {
                if (Equals(value, _windowContext))
                    return;
                _windowContext = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting the pause runs on the main context. The disposer first awaits that set, so the
        /// clear can never run before it. The ReferenceEquals check means disposing an older pause
        /// leaves a newer one alone: with pause A replaced by pause B, disposing A keeps B showing.
        /// </summary>
        public IDisposable PauseForUserInput(string notificationText, string hintButtonText, Action hintButtonAction)
        {
            var userInputWaiting = new LoadingProgressUserInputWaiting(notificationText, hintButtonText, hintButtonAction);
            // no ignoreAwait, since someone could rely on this
            var initTask = TaskHelper.RunInMainContext(() => UserInputWaiting = userInputWaiting);
            return new ActionDisposable(() =>
                TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(async () =>
                {
                    await initTask;
                    if (ReferenceEquals(userInputWaiting, UserInputWaiting))
                    {
                        UserInputWaiting = null;
                    }
                }), Log, "Exception while disposing waiting for user input"));
        }

        public void SetWindowContext(IWindowContextReference windowContext)
        {
            WindowContext = windowContext;
        }

        /// <summary>
        /// A status with percentage 40 gives Percentage 40 and IsInfinite false; a null percentage
        /// gives 0 and IsInfinite true. NotificationText is raised by hand because only the backing
        /// field changes, and during a pause the prompt stays visible anyway.
        /// </summary>
        public void Report(IProgressStatus value)
        {
            _notificationText = _progressStepConverter.Convert(value.CurrentStep);
            OnPropertyChanged(nameof(NotificationText));
            Percentage = value.ProgressPercentage ?? 0;
            IsInfinite = !value.ProgressPercentage.HasValue;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Reads the field directly. Exceptions from the caller's action are logged rather than
        /// allowed to propagate out of the command.
        /// </summary>
        private void HintButtonClicked()
        {
            try
            {
                _userInputWaiting?.HintButtonAction();
            }
            catch (Exception e)
            {
                Log.Error("Exception while executing hint button action", e);
            }
        }
    }
}
