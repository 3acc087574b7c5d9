using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService
{
    /// <summary>
    /// Startup step for user preferences; all work is in the base step with the preferences
    /// manager as its own lifecycle.
    /// </summary>
    [ManualRegistration]
    internal sealed class PreferencesStartupStep : PreferencesInitBaseStep, IPreferencesStartupStep
    {
        public PreferencesStartupStep(IToolbarContext toolbarContext, IPreferencesManager preferencesManager)
            : base(toolbarContext, preferencesManager, preferencesManager)
        {
        }

        public new Task Perform()
        {
            return base.Perform();
        }
    }
}
