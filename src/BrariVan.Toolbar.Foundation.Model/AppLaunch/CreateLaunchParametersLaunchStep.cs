/*
 * Launch step that asks the command-line parameters provider for the message's launch parameters
 * and copies them into the message's Parameters.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public class CreateLaunchParametersLaunchStep : ICreateLaunchParametersLaunchStep
    {
        private readonly ICommandLineParametersProvider _commandLineParametersProvider;

        public CreateLaunchParametersLaunchStep(ICommandLineParametersProvider commandLineParametersProvider)
        {
            _commandLineParametersProvider = commandLineParametersProvider;
        }

        public async Task<StepResult> Perform(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState, ISplashScreenProgressTracker progressTracker, CancellationToken cancellationToken)
        {
            foreach (var param in await _commandLineParametersProvider.CreateLaunchParameters(launchMessage))
            {
                // Indexer assignment adds or overwrites, so a provided key replaces any value the
                // message already held under that key. A key repeated by the provider ends with
                // its last value.
                launchMessage.Parameters[param.Key] = param.Value;
            }
            // Cancellation is checked only after the merge has finished.
            cancellationToken.ThrowIfCancellationRequested();
            return StepResult.Successful();
        }
    }
}
