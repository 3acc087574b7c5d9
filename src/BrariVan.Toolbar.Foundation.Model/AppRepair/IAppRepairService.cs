/*
 * Repairs or removes a toolbar app, each with a flag for killing it if running.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppRepair
{
    public interface IAppRepairService
    {
        Task Repair(IToolbarApp app, bool killIfRunning);
        Task Remove(IToolbarApp app, bool killIfRunning);
    }
}
