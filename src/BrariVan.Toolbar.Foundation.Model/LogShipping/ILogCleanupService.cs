/*
 * Cleans up logs in general, or in a directory before sending, for combined logs or app logs, with
 * an optional preference override.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Model.LogShipping
{
    public interface ILogCleanupService
    {
        Task Cleanup();

        Task CleanupCombinedLogsBeforeSending(string directoryPath, CleanUpPreferenceOverride cleanUpPreferenceOverride = null);

        Task CleanupAppLogsBeforeSending(string directoryPath, CleanUpPreferenceOverride cleanUpPreferenceOverride = null);
    }
}
