/*
 * Notified when components open and close, along with the reason for each; opening a window also
 * passes the ambassador descriptor and returns a boolean.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI.Components;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal interface IUiComponentRepositoryObserver
    {
        Task<bool> OnOpenWindow(IComponent component, IAmbassadorWindowComponentDescriptor descriptor);
        Task OnOpenComponent(IComponent component, DesktopShellOpenReason reason);
        Task OnCloseComponent(IComponent component, DesktopShellCloseReason reason);
    }
}
