/*
 * Login form contract. GetLoginAttemptFromUser returns a Task that completes with the user's
 * NetworkCredential. The caller then reports back through LoginAttemptHandled, one of the error
 * setters, or a message.
 */
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;
using System;
using System.Security;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using JetBrains.Annotations;
using System.Net;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login {
  public interface ILoginFormViewModel {
    Task<NetworkCredential> GetLoginAttemptFromUser();
    void LoginAttemptHandled ();
    void ClearPassword();

    void SetBusinessError(LoginErrorType errorType);

    void SetTechnicalError();
    void SetMessage(string message);

    ILoginViewButtonAction[] LoginActions { get; }
    /// <summary>
    /// NotNull means the property itself is never null.
    /// </summary>
    [NotNull, ItemCanBeNull]
    ICredentialControlViewModel CredentialViewModel { get; }

    /// <summary>
    /// Takes a callback returning a Task, which the form can run to show error details.
    /// </summary>
    void SetMissingIwaMappingAuthenticationError(Func<Task> showErrorDetails);

    void SetCloseRequestHandler(Action close);

    INotificationViewModel Notification { get; }
  }
}
