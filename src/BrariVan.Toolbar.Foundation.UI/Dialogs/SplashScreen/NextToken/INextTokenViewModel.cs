/*
 * Screen asking for the next token code. GetNextToken returns it as a SecureString, and
 * GetNextTokenAttemptHandled marks that attempt as done.
 */
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NextToken
{
    public interface INextTokenViewModel : ISplashScreenContent
    {
        SecureString NextToken { get; set; }

        ICommand CancelCommand { get; }

        ICommand ContinueCommand { get; }

        ICommand HelpWithSecurIdCommand { get; }

        Task<SecureString> GetNextToken();

        void GetNextTokenAttemptHandled();
    }
}
