/*
 * View model for the step that lets the user choose a login type when none is set yet; it adds no
 * members and only passes the step, toolbar context and feedback service to StepViewModel.
 */
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Login.Core.Steps.Base;
using BrariVan.Toolbar.Login.Core.Steps.Common;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;

namespace  BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    public class SelectLoginTypeIfNotSetStepViewModel : StepViewModel<SelectLoginTypeIfNotSetStep>
    {
        public SelectLoginTypeIfNotSetStepViewModel(SelectLoginTypeIfNotSetStep step,
            IToolbarContext toolbarContext,
            IToolbarUIFeedbackService toolbarUIFeedbackService) 
            : base(step, toolbarContext, toolbarUIFeedbackService)
        {

        }
    }
}
