/*
 * Two shutdown callbacks, each given the affected application instance.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public interface IApplicationObserver
    {
        void OnBeginApplicationShutdown(DesktopShellApplicationInstanceDto descriptor);
        void OnApplicationShutdown(DesktopShellApplicationInstanceDto descriptor);
    }
}
