/*
 * One call starts parent process monitoring, and the type carries ManualRegistration.
 */
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Lite.Services
{
    [ManualRegistration]
    public interface IParentProcessMonitoringService
    {
        void InitializeParentProcessMonitoring();
    }
}
