using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Scheduler
{
    /// <summary>
    /// Runs an action every period, first one period after scheduling; a run never overlaps the
    /// previous one and a failing run is logged without stopping the schedule. Disposing the
    /// result, or the lifetime running out, stops it.
    /// </summary>
    public class ToolbarScheduler : IToolbarScheduler
    {
        private static readonly ILog Log = LogManager.GetLogger<ToolbarScheduler>();

        public IDisposable SchedulePeriodic(TimeSpan jobFrequency, Action action)
        {
            return SchedulePeriodic(jobFrequency, null, () =>
            {
                action();
                return Task.CompletedTask;
            });
        }

        public IDisposable SchedulePeriodic(TimeSpan jobFrequency, Func<Task> action)
        {
            return SchedulePeriodic(jobFrequency, null, action);
        }

        public IDisposable SchedulePeriodic(TimeSpan jobFrequency, TimeSpan? lifetime, Func<Task> action)
        {
            var ticks = Observable.Interval(jobFrequency);
            if (lifetime.HasValue)
            {
                ticks = ticks.TakeUntil(Observable.Timer(lifetime.Value));
            }

            return ticks
                .Select(_ => Observable.FromAsync(() => RunLogged(action)))
                .Concat()
                .Subscribe();
        }

        private static async Task RunLogged(Func<Task> action)
        {
            try
            {
                await action().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Error("Scheduled action failed", e);
            }
        }
    }
}
