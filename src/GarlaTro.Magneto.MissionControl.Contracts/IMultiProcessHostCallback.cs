/*
 * Declares an asynchronous handler for a client click, delivered as a native Windows message.
 */
using BrariVan.Toolbar.Foundation.Native;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public interface IMultiProcessHostCallback
    {
        Task OnClientClicked(NativeWindowsMessage eventData);
    }
}
