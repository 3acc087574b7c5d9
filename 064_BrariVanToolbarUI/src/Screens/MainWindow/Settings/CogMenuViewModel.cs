using System.Collections.Generic;
using BrariVan.Toolbar.Foundation.UI;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Settings
{
    /// <summary>
    /// The cog menu's entries, in the order UIAutofacModule registers them; the main window shows
    /// them and the tray menu takes them (less autostart) through ICogMenuItemProvider.
    /// </summary>
    public class CogMenuViewModel : ViewModelBase, ICogMenuViewModel, ICogMenuItemProvider
    {
        private readonly ICogMenuItemViewModel[] _cogMenuItems;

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
            _cogMenuItems = new ICogMenuItemViewModel[]
            {
                sendLogs, contacts, helpCenter, chat, proxySettings, changePassword, setSecurityQuestion,
                autostartToolbar, restart, downloads, topmost, bringWindowsToFront,
            };
        }

        public IEnumerable<ICogMenuItemViewModel> CogMenuItems => _cogMenuItems;

        public IEnumerable<ICogMenuItemViewModel> GetItems() => _cogMenuItems;
    }
}
