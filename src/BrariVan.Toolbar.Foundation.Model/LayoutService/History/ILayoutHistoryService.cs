/*
 * Shows the version history of a layout identified by its UI key.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService.History
{
    public interface ILayoutHistoryService
    {
        Task ShowLayoutHistory(UiKey layoutId);
    }
}
