/*
 * Implements toolbar lifetime reporting with no effect: the close, crash and shutdown-reason calls
 * complete at once and record nothing.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Lite.Model;

public class NoOpToolbarLifeTimeService : IToolbarLifeTimeService
{

    public Task ReportToolbarClosed(ShutdownReason shutdownReason)
    {
        return TaskHelper.CompletedTask;
    }

    public Task PersistShutdownReason(ShutdownReason shutdownReason)
    {
        return TaskHelper.CompletedTask;
    }

    public Task ReportToolbarCrashed(ShutdownReason shutdownReason)
    {
        return TaskHelper.CompletedTask;
    }

    public Task<IToolbarLifetimeSettings> GetPreviousSettings()
    {
        // Callers get the default value of ToolbarLifetimeSettings as the previous settings (null
        // if that type is a class), not stored settings.
        return Task.FromResult<IToolbarLifetimeSettings>(default(ToolbarLifetimeSettings));
    }
}
