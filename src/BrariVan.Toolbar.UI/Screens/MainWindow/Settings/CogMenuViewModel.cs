using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// The cog menu's entries, in the order UIAutofacModule registers them; the main window shows
    /// them and the tray menu takes them (less autostart) through ICogMenuItemProvider; the Plexus UI
    /// feedback service reads which of the password, security question and chat entries are shown.
    /// </summary>
    public class CogMenuViewModel : ViewModelBase, ICogMenuViewModel, ICogMenuItemProvider, ICogMenuOperationAvailabilityStatusProvider
    {
        private readonly ICogMenuItemViewModel[] _cogMenuItems;
        private readonly IChangePasswordCogMenuItemViewModel _changePassword;
        private readonly ISetSecurityQuestionCogMenuItemViewModel _setSecurityQuestion;
        private readonly IChatCogMenuItemViewModel _chat;

        public CogMenuViewModel(
            ISendLogsCogMenuItemViewModel sendLogs,
            IContactsCogMenuItemViewModel contacts,
            IHelpCenterCogMenuItemViewModel helpCenter,
            IChatCogMenuItemViewModel chat,
            IProxySettingsCogMenuItemViewModel proxySettings,
            IChangePasswordCogMenuItemViewModel changePassword,
            ISetSecurityQuestionCogMenuItemViewModel setSecurityQuestion,
            IAutostartToolbarCogMenuItemViewModel autostartToolbar,
            IRestartCogMenuItemViewModel restart,
            IDownloadsCogMenuItemViewModel downloads,
            ITopmostCogMenuItemViewModel topmost,
            IBringWindowsToFrontCogMenuItemViewModel bringWindowsToFront)
        {
            _changePassword = changePassword;
            _setSecurityQuestion = setSecurityQuestion;
            _chat = chat;
            _cogMenuItems = new ICogMenuItemViewModel[]
            {
                sendLogs, contacts, helpCenter, chat, proxySettings, changePassword, setSecurityQuestion,
                autostartToolbar, restart, downloads, topmost, bringWindowsToFront,
            };
        }

        public IEnumerable<ICogMenuItemViewModel> CogMenuItems => _cogMenuItems;

        public IEnumerable<ICogMenuItemViewModel> GetItems() => _cogMenuItems;

        public bool ShowResetPasswordMenuItem => _changePassword.IsVisible;

        public bool ShowSetSecurityQuestionsMenuItem => _setSecurityQuestion.IsVisible;

        public bool ShowOpenSupportChatMenuItem => _chat.IsVisible;
    }
}
