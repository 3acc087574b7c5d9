/*
 * Raises events for user requests to close one tab or all other tabs, each carrying an area key.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	using System;
	using BrariVan.Shell.Contracts.Modularity;

	internal interface ITabCloseUserRequestHandler
	{
		event Action<UiKey> CloseByUserRequested;
		event Action<UiKey> CloseAllOtherTabsByUserRequested;
	}
}
