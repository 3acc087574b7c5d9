/*
 * Checks every five seconds for app changes made locally and, when any exist, runs a sync through
 * a service taken from the factory at that moment. A throttler named "Sync My Apps", created for a
 * five-minute period with at most five updates, decides whether a run may start and whether it may
 * sync. Each run that StartJob accepts is closed with EndJob.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Model.Jobs;
using BrariVan.Toolbar.Foundation.Model.MyApps;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Model.MyApps
{
    internal class AppsSyncWithChangesCheckJob : BaseAuthenticatedSyncJob
    {
        private readonly Func<IAppsSyncService> _appsSyncServiceFactory;
        private readonly IAppsCache _appsCache;
        private readonly ISyncJobThrottler _syncJobThrottler;
        private readonly TimeSpan _period = TimeSpan.FromMinutes(5);

        private const int MaxUpdatesPerPeriod = 5;

        public AppsSyncWithChangesCheckJob(
            IToolbarContext toolbarContext,
            Func<IAppsSyncService> appsSyncServiceFactory,
            IAppsCache appsCache,
            ISyncJobThrottlerFactory syncJobThrottlerFactory) : base(toolbarContext)
        {
            _appsSyncServiceFactory = appsSyncServiceFactory;
            _appsCache = appsCache;
            _syncJobThrottler = syncJobThrottlerFactory.Create(_period, MaxUpdatesPerPeriod, "Sync My Apps");
            Frequency = TimeSpan.FromSeconds(5);
        }

        protected override TimeSpan Frequency { get; }

        /// <summary>
        /// This property is never assigned, so it stays false.
        /// </summary>
        protected override bool NeedToLogJobExecution { get; }

        protected override async Task ExecuteJobAction()
        {
            // A refused start returns before the try block, so EndJob is called only for runs that
            // StartJob accepted.
            if (!_syncJobThrottler.StartJob())
            {
                return;
            }

            try
            {
                var apps = _appsCache.GetLocalUpdates();
                var anyApp = apps.Any();
                if (!anyApp)
                {
                    return;
                }

                // Local changes alone are not enough: the throttler can still hold the sync back,
                // and then the run ends without syncing.
                if (_syncJobThrottler.CanSync())
                {
                    var appSyncService = _appsSyncServiceFactory.Invoke();
                    await appSyncService.SyncApps(false);
                }
            }
            finally
            {
                _syncJobThrottler.EndJob();
            }
        }
    }
}
