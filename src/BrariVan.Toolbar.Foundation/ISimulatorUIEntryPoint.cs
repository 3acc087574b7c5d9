/*
 * Asynchronous Start plus a synchronous ToolbarStarted notification.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation
{
    public interface ISimulatorUIEntryPoint
    {
        Task Start();
        void ToolbarStarted();
    }
}
