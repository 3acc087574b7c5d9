/*
 * Scheduler job that refreshes personal feature flags at a fixed interval of 1793 seconds. The
 * manager is obtained once from the factory in the constructor. A lock-guarded busy flag makes a
 * run that starts while another is still awaiting the update return at once instead of queuing.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Scheduler;

namespace BrariVan.Toolbar.Foundation.Model.FeatureFlags
{
  public sealed class RegularPersonalFeatureFlagSynchronizationJob : IJob
  {
    private static readonly ILog Log = LogManager.GetLogger<RegularPersonalFeatureFlagSynchronizationJob>();
    private readonly IPersonalFeatureFlagManager _personalFeatureFlagManager;
    private readonly TimeSpan _featureFlagSyncFrequency;
    private bool _isBusy;
    private readonly object _busyAccess = new object();

    public RegularPersonalFeatureFlagSynchronizationJob(
      Func<IPersonalFeatureFlagManager> personalFeatureFlagProviderFactory)
    {
      _featureFlagSyncFrequency = TimeSpan.FromSeconds(1793);
      _personalFeatureFlagManager = personalFeatureFlagProviderFactory();
    }

    public async Task<TimeSpan> GetFrequency()
    {
      return await Task.FromResult(_featureFlagSyncFrequency);
    }

    public async Task Job()
    {
      // The check and the set happen under one lock, so two overlapping runs cannot both see the
      // flag clear.
      lock (_busyAccess)
      {
        if (_isBusy)
        {
          return;
        }
        else
        {
          _isBusy = true;
        }
      }

      try
      {
        await _personalFeatureFlagManager.UpdateFeatureFlags();
      }
      finally
      {
        // Cleared in finally so that a failed update does not block every later run.
        lock (_busyAccess)
        {
          _isBusy = false;
        }
      }
    }
  }
}
