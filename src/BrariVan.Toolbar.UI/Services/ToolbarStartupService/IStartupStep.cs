/*
 * Startup step with a Description, run through Perform on the startup context; carries
 * ManualRegistration.
 */
using BrariVan.Toolbar.Foundation;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    [ManualRegistration]
    public interface IStartupStep
    {
        Task Perform(StartupContext startupContext);
        string Description { get; }
    }
}
