/*
 * Drives MissionControl with counting jobs to check its scheduling. Each job runs once when Run
 * starts, and a job runs again only after its own frequency. A failing job keeps being rescheduled
 * without holding up the others, and nothing runs after Stop completes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Scheduler;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class MissionControlTests
    {
        [Fact]
        public async Task Runs_each_job_at_once_then_again_after_its_own_frequency()
        {
            var frequent = new CountingJob(TimeSpan.Zero);
            var rare = new CountingJob(TimeSpan.FromHours(1));
            var missionControl = new MissionControl(new IJob[] { frequent, rare }, TimeSpan.FromMilliseconds(20));

            missionControl.Run();
            await WaitUntil(() => frequent.Runs >= 3);
            await missionControl.Stop();

            // A 1-hour frequency cannot come due while the zero-frequency job runs three times, so
            // a single run shows the first run happens at once.
            Assert.Equal(1, rare.Runs);
        }

        [Fact]
        public async Task A_failing_job_does_not_stop_the_others_and_runs_again()
        {
            var failing = new CountingJob(TimeSpan.Zero, fail: true);
            var healthy = new CountingJob(TimeSpan.Zero);
            var missionControl = new MissionControl(new IJob[] { failing, healthy }, TimeSpan.FromMilliseconds(20));

            missionControl.Run();
            await WaitUntil(() => failing.Runs >= 2 && healthy.Runs >= 2);
            await missionControl.Stop();
            var runsAtStop = healthy.Runs;
            // The pause gives a still-running loop time to start more jobs, and an unchanged count
            // shows Stop ended them.
            await Task.Delay(100);

            Assert.Equal(runsAtStop, healthy.Runs);
        }

        /// <summary>
        /// Polls every 10 ms and fails the test after 10 seconds instead of waiting forever.
        /// </summary>
        private static async Task WaitUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                await Task.Delay(10);
            }
        }

        private sealed class CountingJob : IJob
        {
            private readonly TimeSpan _frequency;
            private readonly bool _fail;
            /// <summary>
            /// Written with Interlocked and read with Volatile, because the scheduler increments it
            /// while the polling test reads it.
            /// </summary>
            private int _runs;

            public CountingJob(TimeSpan frequency, bool fail = false)
            {
                _frequency = frequency;
                _fail = fail;
            }

            public int Runs => Volatile.Read(ref _runs);

            public Task Job()
            {
                Interlocked.Increment(ref _runs);
                return _fail ? Task.FromException(new InvalidOperationException("job failed")) : Task.CompletedTask;
            }

            public Task<TimeSpan> GetFrequency() => Task.FromResult(_frequency);
        }
    }
}
