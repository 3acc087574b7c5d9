/*
 * Step run after startup with the startup context; carries the ManualRegistration attribute.
 */
using BrariVan.Toolbar.Foundation;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    [ManualRegistration]
    public interface IPostStartupStep
    {
        Task Perform(StartupContext startupContext);
    }
}
