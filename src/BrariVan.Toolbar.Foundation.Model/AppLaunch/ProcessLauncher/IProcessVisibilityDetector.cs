/*
 * Declares an awaitable wait until a given IProcess is detected as visible.
 */
using BrariVan.Toolbar.Foundation.Processes;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher
{
	internal interface IProcessVisibilityDetector
	{
		Task WaitForAppVisible(IProcess process);
	}
}
