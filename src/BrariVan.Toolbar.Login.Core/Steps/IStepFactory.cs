/*
 * Builds every concrete login step, with one method per step type, each taking the
 * AuthenticationContext the new step will carry. Step calls CreatePromptUsernameStep,
 * CreateSelectLoginTypeStep and CreateAuthenticatedStep to produce the step its NextStep task
 * completes with. The implementation therefore controls which instance the flow moves to on each
 * transition.
 */
using BrariVan.Toolbar.Login.Core.Steps.AzureMfa;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using BrariVan.Toolbar.Login.Core.Steps.Norteno;
using BrariVan.Toolbar.Login.Core.Steps.Digipass;
using BrariVan.Toolbar.Login.Core.Steps.Password;

namespace BrariVan.Toolbar.Login.Core.Steps
{
    public interface IStepFactory
    {
        /// <summary>
        /// Step always passes its own AuthenticationContext here, so the steps it creates receive
        /// the same context instance. A result stored by HandleLoginResult is visible to the
        /// authenticated step.
        /// </summary>
        TransparentAuthenticationStep CreateTransparentAuthenticationStep(
            AuthenticationContext authenticationContext);

        AzureMfaStep CreateAzureMfaStep(
            AuthenticationContext authenticationContext);

        AuthenticatedStep CreateAuthenticatedStep(
            AuthenticationContext authenticationContext);

        ChangePasswordStep CreateChangePasswordStep(
            AuthenticationContext authenticationContext);

        InitializingStep CreateInitializingStep(
            AuthenticationContext authenticationContext);

        SelectLoginTypeStep CreateSelectLoginTypeStep(
            AuthenticationContext authenticationContext);

        /// <summary>
        /// Sits beside CreateSelectLoginTypeStep as a separate step type. Step's ChangeLoginType
        /// uses the plain variant, not this one.
        /// </summary>
        SelectLoginTypeIfNotSetStep CreateSelectLoginTypeIfNotSetStep(
            AuthenticationContext authenticationContext);

        SetSecurityQuestionsStep CreateSetSecurityQuestionsStep(
            AuthenticationContext authenticationContext);

        TerminalStep CreateTerminalStep(
            AuthenticationContext authenticationContext);

        PromptUsernameStep CreatePromptUsernameStep(
            AuthenticationContext authenticationContext);
        
        /// <summary>
        /// Sits beside CreatePromptUsernameStep as a separate step type. Step's ChangeUsername uses
        /// the plain variant, not this one.
        /// </summary>
        PromptUsernameIfNotSetStep CreatePromptUsernameIfNotSetStep(
            AuthenticationContext authenticationContext);

        NortenoActivationStep CreateNortenoActivationStep(
            AuthenticationContext authenticationContext);
            
        NortenoStep CreateNortenoStep(
            AuthenticationContext authenticationContext);

        DigipassActivationStep CreateDigipassActivationStep(
            AuthenticationContext authenticationContext);
            
        DigipassStep CreateDigipassStep(
            AuthenticationContext authenticationContext);

        PasswordPromptStep CreatePasswordPromptStep(
            AuthenticationContext authenticationContext);
    }
}
