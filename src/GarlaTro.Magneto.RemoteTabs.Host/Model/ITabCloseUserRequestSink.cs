/*
 * Accepts user requests to close a tab, or every tab except it, by area id.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	using BrariVan.Shell.Contracts.Modularity;

	internal interface ITabCloseUserRequestSink
	{
		void RequestCloseByUser(UiKey areaId);
		void RequestCloseAllOtherTabsByUser(UiKey areaId);
	}
}
