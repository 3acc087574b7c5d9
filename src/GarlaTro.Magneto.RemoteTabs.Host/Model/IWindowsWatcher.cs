/*
 * Declares a mapping from windows to UI components. Add takes a pair, GetComponent looks up by
 * window, and IsWindow checks a component key.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model {
	using BrariVan.Shell.Contracts.Modularity;
	using BrariVan.Shell.Core.Modularity;
	using GarlaTro.UI.Windows;

	public interface IWindowsWatcher
	{
		IUiComponent GetComponent(IWindow window);
		bool IsWindow(UiKey componentKey);
		void Add(IWindow window, IUiComponent component);
	}
}
