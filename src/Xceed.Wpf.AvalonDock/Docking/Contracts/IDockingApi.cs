/*
 * Provides asynchronous entry points. One drops a source window into a recipient area at a given
 * target type; the other drops an area out.
 */
#nullable enable
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using Xceed.Wpf.AvalonDock.Controls;

namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    public interface IDockingApi
    {
        Task Drop(UiKey recipientAreaId, UiKey sourceWindowId, DropTargetType where);
        Task DropOut(UiKey areaId);
    }
}
