/*
 * Coerces duplicate area ids between the workspace state and incoming windows, a closed window
 * layout, or serialized area layouts. Each method returns a dictionary from UiKey to UiKey.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {

	using System.Collections.Generic;
	using BrariVan.Shell.Contracts.Modularity;
	using GarlaTro.Magneto.RemoteTabs.Contracts;
	using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

	internal interface IWorkspaceAreaDeduplicator {

		Dictionary<UiKey, UiKey> CoerceWindowAreaDuplicates(
			IWorkspaceManagerState state,
			WindowLayoutData closedWindowLayout);

		Dictionary<UiKey, UiKey> CoerceAreaIdDuplicates(
			IWorkspaceManagerState state,
			IEnumerable<WindowDto> windows);

		/// <summary>
		/// This overload also takes serialized area layouts alongside the window DTOs.
		/// </summary>
		Dictionary<UiKey, UiKey> CoerceAreaIdDuplicates(
			IWorkspaceManagerState state,
			IEnumerable<WindowDto> windows,
			IEnumerable<SerializedRemoteAreaLayout> areaLayouts);
	}
}
