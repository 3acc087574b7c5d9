/*
 * Wraps InitializingStep for the login UI with no members of its own; the constructor only
 * forwards the step and the two services to StepViewModel.
 */
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Common;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    public class InitializingStepViewModel : StepViewModel<InitializingStep>
    {
        public InitializingStepViewModel(InitializingStep step, IToolbarContext toolbarContext, IToolbarUIFeedbackService toolbarUIFeedbackService) : base(step, toolbarContext, toolbarUIFeedbackService)
        {
        }
    }
}
