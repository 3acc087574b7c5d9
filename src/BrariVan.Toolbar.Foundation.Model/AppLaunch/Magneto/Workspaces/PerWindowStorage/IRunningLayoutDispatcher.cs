/*
 * Declares saving of running windows and a comparison of running layout windows against saved
 * ones. SaveRunningLayout accepts any enumerable of storable windows and an optional force flag
 * that defaults to false.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface IRunningLayoutDispatcher
	{
		Task SaveRunningLayout(IEnumerable<StorableWindow> windowsToUpdateEnumerable, bool force = false);
		bool IsRunningLayoutChanged(IEnumerable<WindowLayoutItem> runningLayoutWindows, IEnumerable<WindowLayoutItem> savedLayoutWindows);
	}
}
