/*
 * Scheduled job that refreshes personal feature flags at a fixed interval of 1793 seconds. It
 * skips a run while the previous one is still in progress.
 */
using Common.Logging;
using BrariVan.Toolbar.Foundation.Scheduler;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.FeatureFlags
{
    public sealed class RegularPersonalFeatureFlagSynchronizationJob : IJob
    {
        private static readonly ILog Log = LogManager.GetLogger<RegularPersonalFeatureFlagSynchronizationJob>();

        private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;
        private readonly TimeSpan _featureFlagSyncFrequency;

        private bool _isBusy;
        private readonly object _busyAccess = new object();

        public RegularPersonalFeatureFlagSynchronizationJob(Func<IPersonalFeatureFlagManager> personalFeatureFlagProviderFactory)
        {
            _featureFlagSyncFrequency = TimeSpan.FromSeconds(1793);

            // The factory is called once here, so every run uses the same manager.
            _personalFeatureFlagManager = personalFeatureFlagProviderFactory();
        }

        public async Task<TimeSpan> GetFrequency()
        {
            return await Task.FromResult(_featureFlagSyncFrequency);
        }

        public async Task Job()
        {
            // Only the busy check and set happen under the lock, because await is not allowed
            // inside a lock. A call that arrives while a run is in progress returns at once.
            lock (_busyAccess)
            {
                if (_isBusy)
                {
                    return;
                }

                _isBusy = true;
            }

            try
            {
                await _personalFeatureFlagManager.UpdateFeatureFlags();
            }
            finally
            {
                // Cleared in finally so a failed update does not block later runs.
                lock (_busyAccess)
                {
                    _isBusy = false;
                }
            }
        }
    }
}
