/*
 * Fetches desktop-shell layout preferences asynchronously; the interface is internal to its
 * assembly.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal interface IDesktopShellLayoutPreferencesProvider
    {
        Task<DesktopShellLayoutPreferences> GetPreferences();
    }
}
