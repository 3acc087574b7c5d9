/*
 * Takes the user's password and stores it in the shared context, then authenticates the username
 * and password through the login backend and hands the result to the base class's result handling.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Backend;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Password
{
    public class PasswordPromptStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<PasswordPromptStep>();

        private readonly ILoginBackend _loginBackend;

        public PasswordPromptStep(IStepFactory stepFactory, AuthenticationContext authenticationContext, ILoginBackend loginBackend)
            : base(stepFactory, authenticationContext)
        {
            _loginBackend = loginBackend;
        }

        public async Task SetPasswordAndAuthenticate(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                ShowError("Please enter password");
                return;
            }
            CloseError();
            Log.Info("Password provided, attempting authentication.");
            // The password is saved to the context before the call, so it stays there whatever the
            // outcome.
            AuthenticationContext.Password = password;
            // Any exception, including cancellation, is caught below and shown as a generic error
            // rather than thrown.
            try
            {
                HandleLoginResult(await _loginBackend.LoginPassword(AuthenticationContext.Username, AuthenticationContext.Password, CancellationToken));
            }
            catch (System.Exception ex)
            {
                Log.Error("Error occured during login", ex);
                ShowError("Unexpected error.");
            }
        }
    }
}
