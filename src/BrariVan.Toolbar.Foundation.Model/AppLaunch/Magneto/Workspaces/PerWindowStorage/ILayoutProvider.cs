/*
 * Extends ICurrentLayoutProvider with a layout store keyed by UiKey. Initialize takes every
 * LayoutDto together with the current layout id, and the other members switch, add or update,
 * rename, delete and read layouts.
 */
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	public interface ILayoutProvider: ICurrentLayoutProvider
	{
		void Initialize(LayoutDto[] allLayouts, UiKey currentLayoutId);
		void SetCurrentLayout(UiKey id);
		void AddOrUpdateLayout(LayoutDto dto);
		void RenameLayout(UiKey id, string name);
		void DeleteLayout(UiKey id);
		LayoutDto GetLayout(UiKey id);
		LayoutDto[] GetAllLayouts();
	}
}
