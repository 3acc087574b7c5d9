/*
 * Asynchronous step run when a component's window is shown; it receives the correlation key and a
 * UI task factory, and returns a boolean.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.UI.Contracts.Windows
{
    public interface ISplashScreenStrategy
    {
        Task<bool> OnShowWindowAsync(IUiComponent component, UiKey correlationId, IWindow window, TaskFactory uiTaskFactory);
    }
}
