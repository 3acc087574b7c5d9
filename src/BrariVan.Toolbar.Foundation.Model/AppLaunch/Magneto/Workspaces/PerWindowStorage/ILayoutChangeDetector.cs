/*
 * Declares a single check that compares a window's saved layout item, its running layout data and
 * its current state, and answers whether unsaved changes exist.
 */
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface ILayoutChangeDetector
	{
		bool HasWindowLayoutUnsavedChanges(WindowLayoutItem saved, WindowLayoutData running, WindowLayoutItem currentWindowState);
	}
}
