/*
 * Launch step that asks the user to accept any terms the app has that are not yet accepted, and
 * cancels the launch if they refuse. Messages flagged SkipTermsCheck pass straight through.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.TermsConditions;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public class CheckTermsLaunchStep : ICheckTermsLaunchStep
    {
        private readonly ITermConfirmationService _termConfirmationService;

        public CheckTermsLaunchStep(ITermConfirmationService termConfirmationService)
        {
            _termConfirmationService = termConfirmationService;
        }

        public async Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState,
            ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
        {
            if (launchMessage.SkipTermsCheck)
                return StepResult.Successful();
            bool userAcceptedTerms;
            try
            {
                // The terms-check status is reported to the splash screen before the confirmation
                // prompt.
                progressTracker.Report(ProgressStatus.CheckingAppTermConditions);

                userAcceptedTerms = await _termConfirmationService.AskConfirmationForUnacceptedAppTerms(launchMessage, progressTracker);
            }
            catch (System.Exception e)
            {
                // Any failure from the report or the service is rethrown as an
                // ApplicationException, with the original kept as the inner exception.
                throw new System.ApplicationException("An error occurred while checking terms and conditions", e);
            }
      
            // Cancellation is checked after the prompt and outside the try. It therefore throws
            // OperationCanceledException unwrapped, even when the user accepted.
            cancellationToken.ThrowIfCancellationRequested();
            if (!userAcceptedTerms)
            {
                return StepResult.Cancelled("Terms and Conditions not accepted");
            }

            return StepResult.Successful();
        }
    }
}
