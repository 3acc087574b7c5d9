/*
 * View model for the step where the user sets security questions; it adds nothing of its own and
 * only forwards the step, toolbar context and feedback service to StepViewModel.
 */
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Base;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;

namespace  BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    public class SetSecurityQuestionsStepViewModel : StepViewModel<SetSecurityQuestionsStep>
    {
        public SetSecurityQuestionsStepViewModel(SetSecurityQuestionsStep step,
            IToolbarContext toolbarContext,
            IToolbarUIFeedbackService toolbarUIFeedbackService) 
            : base(step, toolbarContext, toolbarUIFeedbackService)
        {

        }
    }
}
