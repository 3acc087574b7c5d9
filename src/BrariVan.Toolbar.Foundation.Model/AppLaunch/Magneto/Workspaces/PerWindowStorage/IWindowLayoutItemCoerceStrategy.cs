/*
 * Declares coercion of a window layout's tabs against an enumerable of UiKey values already in
 * use, producing a WindowLayoutItem.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using System.Collections.Generic;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface IWindowLayoutItemCoerceStrategy
	{
		WindowLayoutItem CoerceWindowTabs(WindowLayoutItem windowLayout, IEnumerable<UiKey> uiKeysInUse);
	}
}
