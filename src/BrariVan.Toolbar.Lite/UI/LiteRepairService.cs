using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UI.Services;

namespace BrariVan.Toolbar.Lite.UI
{
    /// <summary>
    /// Repairing or removing apps is left to the main toolbar: Lite logs the request and does nothing.
    /// </summary>
    internal sealed class LiteRepairService : IRepairService
    {
        private static readonly ILog Log = LogManager.GetLogger<LiteRepairService>();

        public Task RepairAndShowProgress(IToolbarApp app)
        {
            Log.Warn("Repair can't be executed from NG Lite");
            return TaskHelper.CompletedTask;
        }

        public Task Remove(IToolbarApp app)
        {
            Log.Warn("Remove can't be executed from NG Lite");
            return TaskHelper.CompletedTask;
        }

        public Task RemoveAndShowProgress(IToolbarApp app)
        {
            return Remove(app);
        }
    }
}
