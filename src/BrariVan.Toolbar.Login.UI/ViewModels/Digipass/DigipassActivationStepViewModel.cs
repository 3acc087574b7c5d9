/*
 * Wraps DigipassActivationStep for the login UI with no members of its own; the constructor only
 * forwards the step and the two services to StepViewModel.
 */
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Digipass;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Digipass
{
    public class DigipassActivationStepViewModel : StepViewModel<DigipassActivationStep>
    {
        public DigipassActivationStepViewModel(DigipassActivationStep step, IToolbarContext toolbarContext, IToolbarUIFeedbackService toolbarUIFeedbackService) : base(step, toolbarContext, toolbarUIFeedbackService)
        {
        }
    }
}
