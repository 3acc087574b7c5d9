/*
 * Backs the help centre popup with two items that open help and contact details through the
 * support service, plus the login name and last login time of the current session. Initialize
 * shows the current session immediately and then follows every Authenticated event, so later
 * logins update the same properties. Support calls run on the thread pool, and their failures are
 * only logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.ContactSupport;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using Common.Logging;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.HelpCentre
{
    /// <summary>
    /// The help centre popup: help material and contact information through the support service,
    /// and the signed-in user with the time of the last login.
    /// </summary>
    public class HelpCentreViewModel : NotifyPropertyChanged, IHelpCentreViewModel
    {
        /// <summary>
        /// The popup width rule: at 8 per login character, the login must be longer than 30
        /// characters before the width grows past 240; a 35-character login gives 280.
        /// </summary>
        private const int MinimumPopupWidth = 240;
        private const int PopupWidthPerLoginChar = 8;
        private static readonly ILog Log = LogManager.GetLogger<HelpCentreViewModel>();

        private readonly Func<ISupportService> _supportServiceFactory;
        private readonly IToolbarContext _toolbarContext;
        /// <summary>
        /// Kept in a field because the same command backs both the Contact Information item and
        /// ShowContactInformationCommand.
        /// </summary>
        private readonly AwaitableActionCommand _showContactInformationCommand;
        private string _lastLoginText;
        private string _userLogin;

        public HelpCentreViewModel(Func<ISupportService> supportServiceFactory, IToolbarContext toolbarContext)
        {
            _supportServiceFactory = supportServiceFactory;
            _toolbarContext = toolbarContext;
            _showContactInformationCommand = new AwaitableActionCommand(() => OpenSupport(service => service.OpenContactDetailsAsync()));
            Items = new List<IHelpCentreItemViewModel>
            {
                new HelpCentreItemViewModel("ContextHelpOutlineIcon", "Help",
                    new AwaitableActionCommand(() => OpenSupport(service => service.OpenHelpCenterAsync()))),
                new HelpCentreItemViewModel("PhoneOutlineIcon", "Contact Information", _showContactInformationCommand),
            };
        }

        public IEnumerable<IHelpCentreItemViewModel> Items { get; }

        public bool Enabled { get; } = true;

        public ICommand ShowContactInformationCommand => _showContactInformationCommand;

        public string LastLoginText
        {
            get => _lastLoginText;
            private set
            {
                if (value == _lastLoginText) return;
                _lastLoginText = value;
                OnPropertyChanged(nameof(LastLoginText));
            }
        }

        public string UserLogin
        {
            get => _userLogin;
            private set
            {
                if (value == _userLogin) return;
                _userLogin = value;
                OnPropertyChanged(nameof(UserLogin));
                // UserLoginFirstChar and HelpCentrePopupWidth are computed from the login, so
                // their changes are announced here along with it.
                OnPropertyChanged(nameof(UserLoginFirstChar));
                OnPropertyChanged(nameof(HelpCentrePopupWidth));
            }
        }

        /// <summary>
        /// Null for a missing or empty login; otherwise the first character in upper case, so a
        /// login of "user1" gives "U".
        /// </summary>
        public string UserLoginFirstChar => string.IsNullOrEmpty(_userLogin) ? null : _userLogin.Substring(0, 1).ToUpperInvariant();

        /// <summary>
        /// Widens the popup for long logins so the name is not cut.
        /// </summary>
        public int HelpCentrePopupWidth => Math.Max(MinimumPopupWidth, (_userLogin?.Length ?? 0) * PopupWidthPerLoginChar);

        public Task Initialize()
        {
            // The current session is applied before subscribing; a null session clears both the
            // login and the last login text.
            UpdateSession(_toolbarContext.Session);
            _toolbarContext.Authenticated += UpdateSession;
            return TaskHelper.CompletedTask;
        }

        private void UpdateSession(ISession session)
        {
            UserLogin = session?.UserLogin;
            var lastLogin = session?.LastLoginTimeUtc;
            LastLoginText = lastLogin == null
                ? null
                : "Last login: " + lastLogin.Value.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
        }

        private async Task OpenSupport(Func<ISupportService, Task> open)
        {
            try
            {
                // Resolving the support service and starting the call both happen on the thread
                // pool, not on the calling thread.
                await TaskHelper.RunOnThreadPool(() => open(_supportServiceFactory()));
            }
            catch (Exception e)
            {
                Log.Warn("Failed to open support material", e);
            }
        }
    }
}
