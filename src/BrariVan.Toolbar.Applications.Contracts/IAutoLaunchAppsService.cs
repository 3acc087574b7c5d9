/*
 * Defines one awaitable operation that automatically launches a given array of launchables.
 */
using System.Threading.Tasks;


namespace BrariVan.Toolbar.Applications.Contracts
{
	public interface IAutoLaunchAppsService
	{
		Task AutoLaunchApps(ILaunchable[] apps);
	}
}
