/*
 * Authenticates the context's username with a Digipass security code through the login backend and
 * passes the backend's result to the base class's result handling.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Login.Core.Backend;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Digipass
{
    public class DigipassStep : Step
    {
        private static readonly ILog Log = LogManager.GetLogger<DigipassStep>();

        private readonly ILoginBackend _loginBackend;

        public DigipassStep(IStepFactory stepFactory, AuthenticationContext authenticationContext, ILoginBackend loginBackend)
            : base(stepFactory, authenticationContext)
        {
            _loginBackend = loginBackend;
        }

        /// <summary>
        /// An empty code only shows an error. Any exception from the backend, including
        /// cancellation through the step's CancellationToken, is logged and shown as a generic
        /// error, so it does not leave this method.
        /// </summary>
        public async Task Authenticate(string securityCode)
        {
            if (string.IsNullOrEmpty(securityCode))
            {
                ShowError("Please enter security code");
                return;
            }
            CloseError();
            Log.Info("Security code provided, attempting authentication.");
            try
            {
                HandleLoginResult(await _loginBackend.LoginDigipass(AuthenticationContext.Username, securityCode, CancellationToken));
            }
            catch (System.Exception ex)
            {
                Log.Error("Error occured during login", ex);
                ShowError("Unexpected error.");
            }
        }
    }
}
