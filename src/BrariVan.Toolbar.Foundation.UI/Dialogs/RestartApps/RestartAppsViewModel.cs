/*
 * Backs the dialog shown after applications were closed for inactivity. The Apps array drives the
 * title, the message and the button text, and the two commands end the dialog with false for close
 * or true for restart. All three texts read Apps.Length, so Apps must be set before a view reads
 * them.
 */
using System.Windows.Input;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;


namespace BrariVan.Toolbar.Foundation.UI.Dialogs.RestartApps
{
    class RestartAppsViewModel : DialogViewModelBase, IRestartAppsViewModel
    {
        private ILaunchable[] _apps;

        public RestartAppsViewModel()
        {
            var appsPropertyName = PropertySupport.ExtractPropertyName(() => Apps);
            // Re-raises the three text notifications on any Apps change notification, not only on
            // those from the setter below.
            PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == appsPropertyName)
                {
                    OnPropertyChanged(() => MessageTitle);
                    OnPropertyChanged(() => Message);
                    OnPropertyChanged(() => RestartButtonTitle);
                }
            };

            CloseCommand = new ActionCommand(() => Close(false));
            RestartCommand = new ActionCommand(() => Close(true));
        }

        public override string Title => "LanriTia";
        public override Theme Theme => Theme.Light;

        public ICommand CloseCommand { get; }
        public ICommand RestartCommand { get; }

        public ILaunchable[] Apps
        {
            get { return _apps; }
            set
            {
                // Static Equals compares arrays by reference, so assigning a new array with the
                // same items still notifies.
                if (Equals(value, _apps))
                    return;
                _apps = value;
                OnPropertyChanged(() => MessageTitle);
                OnPropertyChanged(() => Message);
                OnPropertyChanged(() => RestartButtonTitle);
                OnPropertyChanged(() => Apps);
            }
        }

        public string MessageTitle => (Apps.Length == 1 ? "Application" : "Applications") + " closed";

        public string Message
        {
            get
            {
                // With one app the app's name is used. With three, the text becomes 'For your
                // security, 3 applications have been closed due to inactivity.'
                var isAre = Apps.Length == 1
                    ? Apps[0].DisplayName + " application has"
                    : Apps.Length + " applications have";
                return "For your security, " + isAre + " been closed due to inactivity.";
            }
        }

        public string RestartButtonTitle => Apps.Length == 1 ? "Restart App" : "Restart Apps";
    }
}
