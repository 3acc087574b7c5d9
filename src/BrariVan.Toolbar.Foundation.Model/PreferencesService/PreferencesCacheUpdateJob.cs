/*
 * Refreshes the preferences cache on a schedule by having the manager update it on each run. The
 * base job skips a run while the session is invalidated, a throttle is active or the previous run
 * is still busy.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService
{
    public sealed class PreferencesCacheUpdateJob : BaseAuthenticatedSyncJob
    {
        private readonly IPreferencesManager _preferencesManager;
        
        public PreferencesCacheUpdateJob(
            IPreferencesManager preferencesManager,
            ICommandLineArguments commandLineArguments,
            IToolbarContext toolbarContext) : base(toolbarContext)
        {
            // Without a command-line interval, the scheduler receives 1795 seconds through
            // GetFrequency.
            Frequency = commandLineArguments.PrefCacheSyncInterval ?? TimeSpan.FromSeconds(1795);
            _preferencesManager = preferencesManager;
        }
        
        protected override TimeSpan Frequency { get; }

        protected override async Task ExecuteJobAction()
        {
            // Exceptions from here reach the base job, which logs them as warnings and clears its
            // busy flag.
            await _preferencesManager.UpdateCache();
        }
    }
}
