/*
 * Connects the authentication state machine to the login view. Each step the machine raises
 * through NextStep is turned into a step view model by the factory and published as StepViewModel,
 * whose change notification lets the bound view swap its content. Run only logs and starts the
 * machine, returning its task.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Login.Core;
using BrariVan.Toolbar.Login.Core.Steps.Base;

namespace BrariVan.Toolbar.Login.UI.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger<MainViewModel>();
        private IStepViewModel _stepViewModel;
        private readonly IAuthenticationStateMachine _authenticationStateMachine;

        public IStepViewModel StepViewModel
        {
            get => _stepViewModel;
            set
            {
                // Equal values are skipped so no redundant PropertyChanged is raised.
                if (Equals(value, _stepViewModel))
                {
                    return;
                }

                _stepViewModel = value;
                OnPropertyChanged();
            }
        }


        public MainViewModel(IStepViewModelFactory stepViewModelFactory,
            IAuthenticationStateMachine authenticationStateMachine)
        {
            _authenticationStateMachine = authenticationStateMachine;

            // The handler is attached in the constructor, before Run can be called, so no step
            // raised by the machine is missed.
            _authenticationStateMachine.NextStep += step =>
            {
                StepViewModel = stepViewModelFactory.Get(step);
            };
        }

        public Task<AuthenticationContext> Run(AuthenticationContext authenticationContext, CancellationToken cancellationToken)
        {
            Log.Info("Starting Authentication State Machine");
            return _authenticationStateMachine.Run(authenticationContext, cancellationToken);
        }
    }
}
