/*
 * Launches a first app, or later apps from arguments, and reauthenticate defaults to true.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.Workflow.LaunchApp
{
    interface ILaunchAppWorkflow
    {
        Task LaunchFirstApp();
        Task LaunchNextApp(string[] args, bool reauthenticate = true);
    }
}
