/*
 * One entry in the layouts list: its UiKey id, editable title, a current flag, two view-count
 * texts for running and total, and a command to switch to it. UpdateViewsCount takes both counts
 * in one call.
 */
using System.Windows.Input;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Foundation.UI.Framework;
using BrariVan.Toolbar.Foundation.UI.Framework.ContextMenu;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.Layouts
{
    public interface ILayoutItemViewModel : IVisibleItem, IHasContextMenu
    {
        UiKey Id { get; }
        string Title { get; set; }
        bool IsCurrent { get; set; }
        string ViewsCountTextRunning { get; set; }
        string ViewsCountTextTotal { get; set; }
        ICommand SwitchLayoutCommand { get; }
        void UpdateViewsCount(int viewsCountRunning, int ViewsCountTotal);
    }
}
