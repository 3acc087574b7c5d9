/*
 * Binds the Digipass code screen. SecurityCode holds the typed code, and ContinueCommand sets
 * IsBusy and asks DigipassStep to authenticate with that code. The shared security-device links
 * are exposed to the view.
 */
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Digipass;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using System.Windows.Input;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Digipass
{
    /// <summary>
    /// View model for the Digipass step.
    /// </summary>
    public class DigipassStepViewModel : StepViewModel<DigipassStep>
    {
        private string _securityCode;

        public IManageSecurityDeviceViewModel ManageSecurityDeviceViewModel { get; }

        public ICommand ContinueCommand { get; }

        public string SecurityCode
        {
            get => _securityCode;

            set
            {
                if (value == _securityCode)
                {
                    return;
                }

                _securityCode = value;
                OnPropertyChanged();
            }
        }

        public DigipassStepViewModel(
            DigipassStep step,
            IToolbarContext toolbarContext,
            IToolbarUIFeedbackService toolbarUIFeedbackService,
            IManageSecurityDeviceViewModel manageSecurityDeviceViewModel)
            : base(step, toolbarContext, toolbarUIFeedbackService)
        {
            ManageSecurityDeviceViewModel = manageSecurityDeviceViewModel;
            // This command takes no parameter, so Continue reads the code from the bound
            // SecurityCode property.
            ContinueCommand = new ActionCommand(Continue);
        }

        private void Continue()
        {
            IsBusy = true;
            // ContinueWith has no state filter here, so IsBusy is reset whether authentication
            // succeeds, faults or is cancelled.
            Step.Authenticate(SecurityCode).ContinueWith(_ => IsBusy = false);
        }
    }
}
