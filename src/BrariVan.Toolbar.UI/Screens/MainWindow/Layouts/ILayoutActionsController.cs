/*
 * Layout operations, mostly on a layout named by its UiKey: switch, create new, save current, save
 * as, rename, share, delete and reload; all return nothing.
 */
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    internal interface ILayoutActionsController
    {
        void SwitchLayout(UiKey layoutId);

        void SwitchToNewLayout();

        void SaveCurrentLayout();

        void SaveLayoutAs(UiKey layoutId);

        void RenameLayout(UiKey layoutId);

        void ShareLayout(UiKey layoutId);

        void DeleteLayout(UiKey layoutId);

        void ReloadLayout();
    }
}
