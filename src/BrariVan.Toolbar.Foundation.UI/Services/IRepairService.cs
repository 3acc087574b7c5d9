/*
 * Repairs or removes an app; RepairAndShowProgress and RemoveAndShowProgress also display
 * progress.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services
{
    public interface IRepairService
    {
        Task RepairAndShowProgress(IToolbarApp app);
        Task Remove(IToolbarApp app);
        Task RemoveAndShowProgress(IToolbarApp app);
    }
}
