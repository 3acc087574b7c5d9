/*
 * Schedules jobs on one timer. Run starts a Timer that fires OnTick at once and then every period,
 * and OnTick lets only one tick run at a time through _tickRunning. RunDueJobs starts every job
 * whose next run time has passed side by side and waits for all of them, while RunJob stores each
 * job's next run time from its frequency. Stop disposes the timer and waits for the tick in
 * progress, while Dispose only disposes the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Scheduler
{
    /// <summary>
    /// Runs the registered jobs: on every tick of its timer it starts each job whose time has come,
    /// then asks the job for its frequency to know when it is due again. A job is due at once after
    /// Run. A tick is skipped while the previous one still runs; a failing job is logged and
    /// retried after its frequency.
    /// </summary>
    public class MissionControl : IMissionControl, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<MissionControl>();
        /// <summary>
        /// Used when no period is given; with 30 seconds a job can run up to about 30 seconds after
        /// it is due.
        /// </summary>
        private static readonly TimeSpan DefaultTimer = TimeSpan.FromSeconds(30);

        private readonly IJob[] _jobs;
        private readonly TimeSpan _timerPeriod;
        /// <summary>
        /// A job with no entry has not run yet and is due at once.
        /// </summary>
        private readonly Dictionary<IJob, DateTime> _nextRunUtc = new Dictionary<IJob, DateTime>();
        private readonly object _sync = new object();
        private Timer _timer;
        private Task _currentTick = Task.CompletedTask;
        /// <summary>
        /// 1 while a tick's jobs run, 0 otherwise; set and cleared with Interlocked so timer
        /// callbacks on different threads agree.
        /// </summary>
        private int _tickRunning;

        public MissionControl(IEnumerable<IJob> jobs, TimeSpan? overrideMissionControlTimer = null)
        {
            _jobs = jobs.ToArray();
            _timerPeriod = overrideMissionControlTimer ?? DefaultTimer;
        }

        public void Run()
        {
            lock (_sync)
            {
                // A second Run keeps the running timer instead of starting another.
                if (_timer != null)
                {
                    return;
                }

                Log.InfoFormat("Mission control starts {0} jobs, timer {1}", _jobs.Length, _timerPeriod);
                _timer = new Timer(_ => OnTick(), null, TimeSpan.Zero, _timerPeriod);
            }
        }

        public async Task Stop()
        {
            Task currentTick;
            lock (_sync)
            {
                _timer?.Dispose();
                _timer = null;
                // Read under the same lock that clears the timer, so the awaited tick is the last
                // one started before the timer was cleared.
                currentTick = _currentTick;
            }

            await currentTick.ConfigureAwait(false);
            Log.Info("Mission control stopped");
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void OnTick()
        {
            // A tick that fires while the previous one still runs is skipped, not queued, so one
            // slow job delays the others' next run instead of stacking ticks.
            if (Interlocked.CompareExchange(ref _tickRunning, 1, 0) != 0)
            {
                return;
            }

            lock (_sync)
            {
                // A callback already queued when Stop or Dispose cleared the timer can still
                // arrive; it releases the flag and runs nothing.
                if (_timer == null)
                {
                    Interlocked.Exchange(ref _tickRunning, 0);
                    return;
                }

                _currentTick = RunDueJobs();
            }
        }

        private async Task RunDueJobs()
        {
            try
            {
                var now = DateTime.UtcNow;
                // Example: a job with a 5-minute frequency that finished at 12:00:10 is next due
                // at 12:05:10 and runs on the first tick at or after that time.
                var dueJobs = _jobs.Where(job => !_nextRunUtc.TryGetValue(job, out var next) || next <= now).ToArray();
                await Task.WhenAll(dueJobs.Select(RunJob)).ConfigureAwait(false);
            }
            finally
            {
                Interlocked.Exchange(ref _tickRunning, 0);
            }
        }

        private async Task RunJob(IJob job)
        {
            try
            {
                await job.Job().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Error($"Job {job.GetType().Name} failed", e);
            }

            TimeSpan frequency;
            try
            {
                frequency = await job.GetFrequency().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Error($"Job {job.GetType().Name} gave no frequency, it runs again on the next tick", e);
                frequency = TimeSpan.Zero;
            }

            lock (_nextRunUtc)
            {
                // Measured from when the job and GetFrequency have finished, so the run time
                // itself does not count toward the interval.
                _nextRunUtc[job] = DateTime.UtcNow + frequency;
            }
        }
    }
}
