/*
 * Authenticates the context's username with a Norteno one-time password through the login backend.
 * It builds on the web-based step behaviour it inherits and passes the result to the base class's
 * result handling.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Login.Core.Backend;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.Core.Steps.Norteno
{
    public class NortenoStep : WebBasedStep
    {
        private static readonly ILog Log = LogManager.GetLogger<NortenoStep>();

        private readonly ILoginBackend _loginBackend;

        public NortenoStep(IStepFactory stepFactory,
                        AuthenticationContext authenticationContext,
                        ILoginBackend loginBackend,
                        ISamlAssertionParser samlAssertionParser)
            : base(stepFactory, authenticationContext, samlAssertionParser)
        {
            _loginBackend = loginBackend;
            // Stores the parser in the inherited _samlAssertionParser field as well as passing it
            // to the base constructor.
            _samlAssertionParser = samlAssertionParser;
        }

        /// <summary>
        /// An empty OTP only shows an error. Backend exceptions, cancellation included, are logged
        /// and reported as a generic error rather than thrown.
        /// </summary>
        public async Task AuthenticateOtp(string otp)
        {
            if (string.IsNullOrEmpty(otp))
            {
                ShowError("Please enter OTP");
                return;
            }
            CloseError();
            Log.Info("OTP provided, attempting authentication.");
            try
            {
                HandleLoginResult(await _loginBackend.LoginNortenoOtp(AuthenticationContext.Username, otp, CancellationToken));
            }
            catch (System.Exception ex)
            {
                Log.Error("Error occured during login", ex);
                ShowError("Unexpected error.");
            }
        }
    }
}
