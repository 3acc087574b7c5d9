/*
 * Implements the login selection interface with no behaviour. Close does nothing, and the task,
 * login types and both commands are never set, so they are null. Only the warning message matches
 * the real view model.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.ViewModels;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.LoginSelection;

internal class LoginSelectionViewModelStub : ILoginSelectionViewModel
{
    public void Close()
    {
    }

    public Task<LoginType> ResultingTask { get; }
    public LoginType[] LoginTypes { get; }
    public ICommand GoBackCommand { get; }
    public string UnauthorizedAccessProhibitedMessage => LoginFormConstantsAndReferences.UnauthorizedAccessWarningMessage;
    public ICommand SetLoginTypeCommand { get; }
}
