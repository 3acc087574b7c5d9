/*
 * Opening windows reports three stages as awaitable tasks: requested, prepared and loaded.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces
{
    public interface IOpeningWindowsState
    {
        Task Requested { get; }
        Task Prepared { get; }
        Task Loaded { get; }
    }
}
