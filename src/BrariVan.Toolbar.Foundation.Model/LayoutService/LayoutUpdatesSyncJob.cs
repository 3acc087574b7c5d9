/*
 * Periodic job that tries to synchronize layouts with the server every 12 seconds. When an attempt
 * reports failure, it asks the base job to throttle for 300 seconds.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService
{
    public sealed class LayoutUpdatesSyncJob : BaseAuthenticatedSyncJob
    {
        private readonly ILayoutManager _layoutManager;

        public LayoutUpdatesSyncJob(IToolbarContext toolbarContext, ILayoutManager layoutManager) : base(toolbarContext)
        {
            _layoutManager = layoutManager;
            Frequency = TimeSpan.FromSeconds(12);
        }

        protected override TimeSpan Frequency { get; }
        /// <summary>
        /// Never assigned, so it keeps the default false.
        /// </summary>
        protected override bool NeedToLogJobExecution { get; }

        protected override async Task ExecuteJobAction()
        {
            var layoutSuccessfullySynchronized = await _layoutManager.TrySynchronizeWithServer(false);
            if (!layoutSuccessfullySynchronized)
                Throttle(TimeSpan.FromSeconds(300));
        }
    }
}
