/*
 * Help Centre state: its entries, an enabled flag, asynchronous Initialize, a contact information
 * command, the user's login with its first character, last-login text and the popup width as an
 * integer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.HelpCentre
{
    public interface IHelpCentreViewModel
    {
        IEnumerable<IHelpCentreItemViewModel> Items { get; }
        bool Enabled { get; }
        Task Initialize();

        ICommand ShowContactInformationCommand { get; }
        string LastLoginText { get; }
        string UserLogin { get; }
        string UserLoginFirstChar { get; }
        int HelpCentrePopupWidth { get; }
    }
}
