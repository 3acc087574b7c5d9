/*
 * Uninstalls one toolbar app; callers await the returned task.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    internal interface IAppUninstaller
    {
        Task Uninstall(IToolbarApp app);
    }
}
