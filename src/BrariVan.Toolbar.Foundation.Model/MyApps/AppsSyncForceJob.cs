/*
 * A background job whose Frequency reports five minutes to its base job class. Each run builds a
 * new sync service from the factory and starts a forced apps sync.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.MyApps
{
    public class AppsSyncForceJob : BaseAuthenticatedSyncJob
    {
        private readonly Func<IAppsSyncService> _appsSyncServiceFactory;

        public AppsSyncForceJob(IToolbarContext toolbarContext, Func<IAppsSyncService> appsSyncServiceFactory)
            : base(toolbarContext)
        {
            _appsSyncServiceFactory = appsSyncServiceFactory;
            Frequency = TimeSpan.FromMinutes(5);
        }

        protected override TimeSpan Frequency { get; }

        protected override async Task ExecuteJobAction()
        {
            var appsSyncService = _appsSyncServiceFactory();
            // Passing true makes the sync contact the server even when no local updates are
            // pending. With AppsSyncService as the implementation, failures are logged there and
            // never reach this job.
            await appsSyncService.SyncApps(true);
        }
    }
}
