/*
 * Gathers window layout data for one window by id, or for several windows. Collection of inner
 * layouts is on by default.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using System.Collections.Generic;
	using System.Threading.Tasks;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts;

	internal interface IWorkspaceLayoutProvider {

		Task<WindowLayoutData> CollectWindowById(UiKey windowId, bool collectInnerLayout = true);
		/// <summary>
		/// The overloads take no filter, a set of window keys, or a predicate over window keys.
		/// </summary>
		Task<WindowLayoutData[]> CollectWindows(bool collectInnerLayouts = true);
		Task<WindowLayoutData[]> CollectWindows(HashSet<UiKey> workspaceWindowKeys, bool collectInnerLayouts = true);
		Task<WindowLayoutData[]> CollectWindows(System.Func<UiKey, bool> windowFilter, bool collectInnerLayouts = true);
	}
}
