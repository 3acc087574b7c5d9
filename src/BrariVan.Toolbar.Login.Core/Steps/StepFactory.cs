/*
 * Creates every step of the login flow, each bound to the authentication context it is given. Each
 * step receives this factory so it can create its successor. The factory supplies only the
 * dependencies a step needs: the login backend for steps that call the server, the SAML assertion
 * parser for web-based steps, and the command-line arguments for the transparent step's timeout.
 * Each call builds a new instance and nothing is cached, so every transition yields a fresh object
 * that shares the same context.
 */
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Login.Core.Backend;
using BrariVan.Toolbar.Login.Core.Steps.AzureMfa;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using BrariVan.Toolbar.Login.Core.Steps.Norteno;
using BrariVan.Toolbar.Login.Core.Steps.Digipass;
using BrariVan.Toolbar.Login.Core.Steps.Password;

namespace BrariVan.Toolbar.Login.Core.Steps
{
    public class StepFactory : IStepFactory
    {
        /// <summary>
        /// Dependencies passed on to the steps; the factory itself calls none of them.
        /// </summary>
        private readonly ILoginBackend _loginBackend;
        private readonly ISamlAssertionParser _samlAssertionParser;
        private readonly ICommandLineArguments _commandLineArguments;

        public StepFactory(ILoginBackend loginBackend, Foundation.ToolbarContext.IToolbarContext toolbarContext, ISamlAssertionParser samlAssertionParser, ICommandLineArguments commandLineArguments)
        {
            _loginBackend = loginBackend;
            _samlAssertionParser = samlAssertionParser;
            _commandLineArguments = commandLineArguments;
        }

        /// <summary>
        /// Gets the parser and the command-line arguments; the arguments supply IwaTimeoutSec for
        /// the timeout.
        /// </summary>
        public TransparentAuthenticationStep CreateTransparentAuthenticationStep(AuthenticationContext authenticationContext)
        {
            return new TransparentAuthenticationStep(this, authenticationContext, _samlAssertionParser, _commandLineArguments);
        }

        /// <summary>
        /// The Azure MFA step gets the SAML parser but no login backend.
        /// </summary>
        public AzureMfaStep CreateAzureMfaStep(AuthenticationContext authenticationContext)
        {
            return new AzureMfaStep(this, authenticationContext, _samlAssertionParser);
        }

        /// <summary>
        /// Builds the step that branches on the context's Must flags.
        /// </summary>
        public AuthenticatedStep CreateAuthenticatedStep(AuthenticationContext authenticationContext)
        {
            return new AuthenticatedStep(this, authenticationContext);
        }

        public ChangePasswordStep CreateChangePasswordStep(AuthenticationContext authenticationContext)
        {
            return new ChangePasswordStep(this, authenticationContext);
        }

        /// <summary>
        /// Entry point that the state machine uses for every run.
        /// </summary>
        public InitializingStep CreateInitializingStep(AuthenticationContext authenticationContext)
        {
            return new InitializingStep(this, authenticationContext);
        }

        /// <summary>
        /// Interactive selection. SelectLoginTypeIfNotSetStep returns this step when no usable
        /// preset login type exists, and the transparent step falls back to it on timeout.
        /// </summary>
        public SelectLoginTypeStep CreateSelectLoginTypeStep(AuthenticationContext authenticationContext)
        {
            return new SelectLoginTypeStep(this, authenticationContext);
        }

        public SelectLoginTypeIfNotSetStep CreateSelectLoginTypeIfNotSetStep(AuthenticationContext authenticationContext)
        {
            return new SelectLoginTypeIfNotSetStep(this, authenticationContext);
        }

        public SetSecurityQuestionsStep CreateSetSecurityQuestionsStep(AuthenticationContext authenticationContext)
        {
            return new SetSecurityQuestionsStep(this, authenticationContext);
        }

        /// <summary>
        /// Its IsTerminal property ends the state machine loop.
        /// </summary>
        public TerminalStep CreateTerminalStep(AuthenticationContext authenticationContext)
        {
            return new TerminalStep(this, authenticationContext);
        }

        public PromptUsernameStep CreatePromptUsernameStep(AuthenticationContext authenticationContext)
        {
            return new PromptUsernameStep(this, authenticationContext);
        }

        public PromptUsernameIfNotSetStep CreatePromptUsernameIfNotSetStep(AuthenticationContext authenticationContext)
        {
            return new PromptUsernameIfNotSetStep(this, authenticationContext);
        }

        public NortenoActivationStep CreateNortenoActivationStep(AuthenticationContext authenticationContext)
        {
            return new NortenoActivationStep(this, authenticationContext);
        }

        /// <summary>
        /// Needs both the backend for OTP login and the parser for its web-based part.
        /// </summary>
        public NortenoStep CreateNortenoStep(AuthenticationContext authenticationContext)
        {
            return new NortenoStep(this, authenticationContext, _loginBackend, _samlAssertionParser);
        }

        public DigipassActivationStep CreateDigipassActivationStep(AuthenticationContext authenticationContext)
        {
            return new DigipassActivationStep(this, authenticationContext);
        }

        /// <summary>
        /// Gets the backend only, as does the password prompt step.
        /// </summary>
        public DigipassStep CreateDigipassStep(AuthenticationContext authenticationContext)
        {
            return new DigipassStep(this, authenticationContext, _loginBackend);
        }

        public PasswordPromptStep CreatePasswordPromptStep(AuthenticationContext authenticationContext)
        {
            return new PasswordPromptStep(this, authenticationContext, _loginBackend);
        }
    }
}
