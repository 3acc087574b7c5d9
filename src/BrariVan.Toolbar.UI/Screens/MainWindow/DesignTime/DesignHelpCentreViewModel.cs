/*
 * Supplies fixed data for the help-centre menu so the view can be rendered in a designer. It
 * provides three menu items whose commands complete immediately, plus login and popup-width
 * properties that raise change notifications. The contact-information item and the
 * ShowContactInformationCommand property share one command instance, so invoking either runs the
 * same no-op.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using BrariVan.Toolbar.Foundation.UI.Common;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;
using BrariVan.Toolbar.UI.Screens.MainWindow.HelpCentre;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.DesignTime
{
    public class DesignHelpCentreViewModel : NotifyPropertyChanged
        , IHelpCentreViewModel
    {
        public DesignHelpCentreViewModel()
        {
            // Each item takes an icon key, a caption and a command. Here the command returns an
            // already-completed task, so executing it does nothing.
            var helpItem = new HelpCentreItemViewModel(
                "ContextHelpOutlineIcon",
                "Help",
                new AwaitableActionCommand(() => Foundation.TaskHelper.CompletedTask));
            var supportChatItem = new HelpCentreItemViewModel(
                "ChatOutlineIcon",
                "Support Chat",
                new AwaitableActionCommand(() => Foundation.TaskHelper.CompletedTask));
            // Kept in a field because the contact-information item uses it and
            // ShowContactInformationCommand exposes it.
            _showContactInformationCommand = new AwaitableActionCommand(() => Foundation.TaskHelper.CompletedTask);
            var contactInformationItem = new HelpCentreItemViewModel("PhoneOutlineIcon", "Contact Information", _showContactInformationCommand);

            // Items appear in this order when bound: help, support chat, contact information.
            Items = new List<IHelpCentreItemViewModel>
            {
                helpItem,
                supportChatItem,
                contactInformationItem,
            };
        }

        public ICommand ShowContactInformationCommand => _showContactInformationCommand;

        public IEnumerable<IHelpCentreItemViewModel> Items { get; }
        private AwaitableActionCommand _showContactInformationCommand;

        public string LastLoginText
        {
            get => _lastLoginText;
            set
            {
                // Equal values return early, so assigning the same text twice raises no
                // PropertyChanged event.
                if (value == _lastLoginText)
                {
                    return;
                }

                _lastLoginText = value;
                OnPropertyChanged(nameof(LastLoginText));
            }
        }

        public string UserLogin
        {
            get => _userLogin;
            // The setter is private, so only this class can change the login. The two properties
            // below follow the same compare-then-notify pattern.
            private set
            {
                if (value == _userLogin)
                {
                    return;
                }

                _userLogin = value;
                OnPropertyChanged(nameof(UserLogin));
            }
        }

        public string UserLoginFirstChar
        {
            get => _userLoginFirstChar;
            private set
            {
                if (value == _userLoginFirstChar)
                {
                    return;
                }

                _userLoginFirstChar = value;
                OnPropertyChanged(nameof(UserLoginFirstChar));
            }
        }

        /// <summary>
        /// An int that starts at 0 until assigned; the equality guard skips notification when the
        /// width is unchanged.
        /// </summary>
        public int HelpCentrePopupWidth
        {
            get => _helpCentrePopupWidth;
            private set
            {
                if (value == _helpCentrePopupWidth)
                {
                    return;
                }

                _helpCentrePopupWidth = value;
                OnPropertyChanged(nameof(HelpCentrePopupWidth));
            }
        }

        /// <summary>
        /// There is nothing to load at design time, so initialization completes synchronously.
        /// </summary>
        public Task Initialize()
        {
            return Foundation.TaskHelper.CompletedTask;
        }

        /// <summary>
        /// Fixed at true with no setter, so the menu always appears enabled in the designer.
        /// </summary>
        public bool Enabled { get; } = true;
        private string _lastLoginText;
        private string _userLogin;
        private string _userLoginFirstChar;
        private int _helpCentrePopupWidth;
    }
}
