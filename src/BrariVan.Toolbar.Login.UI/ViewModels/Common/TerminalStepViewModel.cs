/*
 * View model for the terminal login step; it declares no members beyond a constructor that
 * forwards the step, toolbar context and feedback service to StepViewModel.
 */
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Base;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;

namespace  BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    public class TerminalStepViewModel : StepViewModel<TerminalStep>
    {
        public TerminalStepViewModel(TerminalStep step,
            IToolbarContext toolbarContext,
            IToolbarUIFeedbackService toolbarUIFeedbackService) 
            : base(step, toolbarContext, toolbarUIFeedbackService)
        {

        }
    }
}
