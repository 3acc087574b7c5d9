/*
 * Launches Pandora and lets callers await until it has initialised.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService
{
    internal interface IPandoraLauncher
    {

        Task LaunchPandora();
        Task WaitTillPandoraInitialized();
    }
}
