/*
 * Contract with one asynchronous method, AskUserToRestart, whose task completes with a bool.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.AppLaunch.DesktopShell
{
	internal interface IDesktopShellMissionControlRestartService
	{
		Task<bool> AskUserToRestart();
	}
}
