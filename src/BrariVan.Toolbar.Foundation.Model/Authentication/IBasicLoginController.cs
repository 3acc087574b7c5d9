using System;
using System.Security;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AuthenticationService;

namespace BrariVan.Toolbar.Foundation.Model.Authentication
{
    public interface IBasicLoginController
    {
        /// <summary>
        /// Allows to skip the waiting on passwords during debugging
        /// </summary>
        bool DebugSkipRetry { get; }

        /// <summary>
        /// When auth workflow selects some action, the action is made available to calling code by raising an event,
        /// which contains the action performed by the workflow, as well as which additional data we need for each action.
        /// This is equavalent to calling back with a token as specified by the OIDC protocol.
        /// For example if user selects QR code login, the workflow raises an event with a Qr code challenge token.
        /// LoginController catches this event and handles it, including asking the players to authenticate using QR code
        /// and calling back the workflow with the result.
        /// </summary>
        IObservable<WorkflowAction> WorkflowActions { get; }

        /// <summary>
        /// Waits for the user's choice. The result type says whether credentials were entered,
        /// limited mode was chosen or a retry was requested.
        /// </summary>
        Task<LoginAttemptResult> GetLoginAttemptFromUser();

        Task<SecureString> GetNextTokenFromUser();
        
        Task<SecureString> GetNewPinFromUser();

        /// <summary>
        /// Pairs with GetLoginAttemptFromUser. Call it once the attempt has been processed.
        /// </summary>
        void LoginAttemptHandled();
        /// <summary>
        /// Pairs with GetNewPinFromUser in the same way.
        /// </summary>
        void GetNewPinAttemptHandled();
        Task<bool> ShowSetSecurityQuestions();

        /// <summary>
        /// Takes the number of days left before the password expires.
        /// </summary>
        Task WarnPasswordExpiring(int passwordRemainingDays);

        void ClearPassword();

        void TryingTransparentAuthentication();

        Task SetTechnicalError(LoginException loginException);

        void SetBusinessError(LoginErrorType errorType);

        void SetMessage(string message);

        /// <summary>
        /// Reports the login exception for a missing WebSso IWA mapping, kept apart from the
        /// general technical and business errors.
        /// </summary>
        void SetMissingWebSsoIWAMappingError(LoginException loginException);
    }
}
