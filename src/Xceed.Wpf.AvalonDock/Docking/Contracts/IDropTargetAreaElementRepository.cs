/*
 * Asynchronously creates a docking area controller under a parent region's view controller. The
 * caller passes the task scheduler to use for UI work.
 */
#nullable enable
using System.Threading.Tasks;
using GarlaTro.UI.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    public interface IDropTargetAreaElementRepository
    {
        Task<IDockingAreaController> CreateDropAreaController(
            IViewController parentRegionController
            , TaskScheduler uiTaskScheduler);
    }
}
