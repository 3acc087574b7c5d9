/*
 * Opens a URL by logging it and calling Process.Start inside the work item given to
 * TaskHelper.ScheduleOnThreadPool, returning that task so callers can await the launch.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Model.DefaultBrowser
{
    internal class DefaultBrowserService : IDefaultBrowserService
    {
        private static readonly ILog Log = LogManager.GetLogger<DefaultBrowserService>();

        public Task OpenUrlAsync(string url)
        {
            return TaskHelper.ScheduleOnThreadPool(() =>
            {
                Log.InfoFormat("Opening url in default browser: {0}", url);
                Process.Start(url);
            });
        }
    }
}
