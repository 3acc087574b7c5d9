/*
 * Runs asynchronously and returns an IMissionControlForToolbarServiceFacade; the interface is
 * internal to its assembly.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IMissionControlProcessLauncher
    {
        Task<IMissionControlForToolbarServiceFacade> Run();
    }
}
