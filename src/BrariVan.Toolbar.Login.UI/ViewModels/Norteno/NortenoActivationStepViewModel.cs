using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Login.Core.Steps.Norteno;

namespace BrariVan.Toolbar.Login.UI.ViewModels.Norteno
{
    /// <summary>
    /// Has no behaviour of its own; it exists so the factory can map NortenoActivationStep to a
    /// screen.
    /// </summary>
    public class NortenoActivationStepViewModel : StepViewModel<NortenoActivationStep>
    {
        public NortenoActivationStepViewModel(NortenoActivationStep step, IToolbarContext toolbarContext, IToolbarUIFeedbackService toolbarUIFeedbackService) : base(step, toolbarContext, toolbarUIFeedbackService)
        {
        }
    }
}
