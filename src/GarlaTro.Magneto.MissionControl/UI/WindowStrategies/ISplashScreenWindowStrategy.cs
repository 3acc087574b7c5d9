/*
 * Creates splash requests for an entry point instance, either on their own or with a window
 * layout, and is told when that entry point's splash screen closes or moves to a new position.
 */
using System.Threading.Tasks;
using System.Windows;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.MissionControl.UI.WindowStrategies
{
    internal interface ISplashScreenWindowStrategy
    {
        Task<IMissionControlSplashRequest> CreateSplashRequestAsync(DesktopShellApplicationEntryPointInstanceDto descriptor);
        Task<IMissionControlSplashRequest> CreateSplashRequestAsync(DesktopShellApplicationEntryPointInstanceDto descriptor, WindowLayout windowLayout);
        void OnClose(DesktopShellApplicationEntryPointInstanceDto descriptor);
        void OnMove(DesktopShellApplicationEntryPointInstanceDto descriptor, Point newPosition);
    }
}
