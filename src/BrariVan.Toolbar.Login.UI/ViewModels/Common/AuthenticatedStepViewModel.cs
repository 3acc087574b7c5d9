/*
 * Gives AuthenticatedStep a view model so the login UI can show it. It adds no properties or
 * commands and passes the step, toolbar context and feedback service straight to StepViewModel.
 */
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Common;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Common
{
    /// <summary>
    /// View model for the <see cref="AuthenticatedStep"/>.
    /// </summary>
    public class AuthenticatedStepViewModel : StepViewModel<AuthenticatedStep>
    {
        public AuthenticatedStepViewModel(AuthenticatedStep step, IToolbarContext toolbarContext, IToolbarUIFeedbackService toolbarUIFeedbackService) : base(step, toolbarContext, toolbarUIFeedbackService)
        {
        }
    }
}
