/*
 * Routes splash screen work by component key: it begins a window restore with its entry point and
 * layout, and shows the window from its descriptor with a boolean result. It also brings an entry
 * point's splash screen to the front.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI.Components;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal interface ISplashScreenController
    {
        void OnBeginRestoreWindow
        (
            ComponentKey componentKey,
            DesktopShellApplicationEntryPointInstanceDto descriptor,
            WindowLayout window
        );

        Task<bool> OnShowWindow(ComponentKey componentKey, IAmbassadorWindowComponentDescriptor descriptor);
        void BringToFront(DesktopShellApplicationEntryPointInstanceDto descriptor);
    }
}
