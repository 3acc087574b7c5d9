/*
 * Looks up launch state and launch messages by DesktopShellApplicationEntryPointInstanceDto. The
 * two Try methods return a bool and fill an out value, so callers test the bool before they use
 * that value. BeginLaunch yields a state asynchronously from a launch message. The two GetOrCreate
 * methods, one of them for layout launches, return a state synchronously. Clear takes no
 * arguments.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    public interface IDesktopShellAppLaunchRepository
    {
        bool TryGetLaunchState(DesktopShellApplicationEntryPointInstanceDto instance, out IDesktopShellAppLaunchState state);
        Task<IDesktopShellAppLaunchState> BeginLaunch(IDesktopShellAppLaunchMessage launchMessage);
        IDesktopShellAppLaunchState GetOrCreateLaunchState(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance);
        IDesktopShellAppLaunchState GetOrCreateLayoutLaunchState(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance);
        bool TryGetLaunchMessage(DesktopShellApplicationEntryPointInstanceDto instance, out IDesktopShellAppLaunchMessage launchMessage);
        void Clear();
    }
}
