/*
 * Hands out a task that completes with the docking area controller.
 */
#nullable enable
using System.Threading.Tasks;

namespace Xceed.Wpf.AvalonDock.Docking.Contracts
{
    public interface IDockingAreaControllerProvider
    {
        Task<IDockingAreaController> ControllerPromise { get; }
    }
}
