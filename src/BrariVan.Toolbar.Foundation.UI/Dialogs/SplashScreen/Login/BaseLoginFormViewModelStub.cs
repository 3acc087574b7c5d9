/*
 * Gives login form view models a do-nothing base: every ILoginFormViewModel method here is empty
 * or returns at once. Subclasses are left to set LoginActions, CredentialViewModel and
 * Notification, and CreateButtonAction builds inert buttons for them.
 */
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login
{
    abstract class BaseLoginFormViewModelStub : ILoginFormViewModel
    {
        protected ILoginViewButtonAction CreateButtonAction(string icon, string text)
        {
            // FindResource looks the icon key up in the application resources and throws
            // ResourceReferenceKeyNotFoundException when it is absent; the found resource must
            // cast to ImageSource. The empty third argument and the no-op action give a button
            // that does nothing.
            return new LoginViewButtonAction((ImageSource)Application.Current.FindResource(icon), text, "", () => { });
        }

        public Task<NetworkCredential> GetLoginAttemptFromUser()
        {
            // Completes at once with an empty NetworkCredential, so a caller awaiting a login
            // attempt never blocks.
            return Task.FromResult(new NetworkCredential());
        }

        public void LoginAttemptHandled()
        {
        }

        public void ClearPassword()
        {
        }

        public void SetBusinessError(LoginErrorType errorType)
        {
        }

        public void SetTechnicalError()
        {
        }

        public ILoginViewButtonAction[] LoginActions { get; set; }
        public ICredentialControlViewModel CredentialViewModel { get; set; }
        public void SetMessage(string message)
        {
        }

        public void SetMissingIwaMappingAuthenticationError(System.Func<Task> showErrorDetails)
        {
            
        }

        public void SetCloseRequestHandler(System.Action close)
        {
        }

        public INotificationViewModel Notification { get; set; }
    }
}
