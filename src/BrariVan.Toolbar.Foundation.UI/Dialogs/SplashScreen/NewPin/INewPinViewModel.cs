/*
 * Screen for entering a new PIN and its confirmation. GetNewPin returns a Task that completes with
 * the PIN as a SecureString, and GetNewPinAttemptHandled signals that the attempt was processed.
 */
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.NewPin
{
    public interface INewPinViewModel : ISplashScreenContent
    {
        SecureString NewPin { get; set; }

        SecureString NewPinConfirmation { get; set; }

        ICommand CancelCommand { get; }

        ICommand ContinueCommand { get; }

        ICommand HelpWithSecurIdCommand { get; }

        /// <summary>
        /// Error texts for each of the two PIN fields.
        /// </summary>
        string NewPinError { get; }

        string NewPinConfirmationError { get; }
        
        Task<SecureString> GetNewPin();

        void GetNewPinAttemptHandled();
    }
}
