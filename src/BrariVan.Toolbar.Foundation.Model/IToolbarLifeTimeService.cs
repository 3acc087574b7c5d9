/*
 * Records closes and crashes with a shutdown reason and persists a reason through a separate call.
 * It also reads previous lifetime settings asynchronously.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Foundation.Model
{
    public interface IToolbarLifeTimeService
    {
        Task ReportToolbarClosed(ShutdownReason shutdownReason);
        Task PersistShutdownReason(ShutdownReason shutdownReason);
        Task ReportToolbarCrashed(ShutdownReason shutdownReason);
        Task<IToolbarLifetimeSettings> GetPreviousSettings();
    }
}
