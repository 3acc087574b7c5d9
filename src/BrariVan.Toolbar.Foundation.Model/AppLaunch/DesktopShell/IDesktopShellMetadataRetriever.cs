/*
 * Retrieves desktop-shell metadata synchronously, returning one DTO per call.
 */
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellMetadataRetriever
    {
        DesktopShellMetadataDto RetrieveMetadata();
    }
}
