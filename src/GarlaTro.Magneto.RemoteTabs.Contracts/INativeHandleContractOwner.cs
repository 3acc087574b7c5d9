/*
 * Plain interface, not a service contract, with close, shutdown and attach notifications plus
 * setters for window location, activity, state and size.
 */
using System.Windows;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public interface INativeHandleContractOwner
    {
        void ClosingRequest();
        void CloseRequest();

        void Shutdown();

        void SetLocation(Point location);
        void SetIsActive(bool isActive);
        void NotifyAttached();
        void SetWindowState(WindowState windowState);
        void SetWindowSize(Size size);
    }
}
