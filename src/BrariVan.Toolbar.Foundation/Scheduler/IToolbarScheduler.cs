/*
 * Schedules repeating work at a given frequency for synchronous or task-returning actions,
 * optionally with a nullable lifetime; each call returns an IDisposable handle.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Scheduler
{
    public interface IToolbarScheduler
    {
         IDisposable SchedulePeriodic(TimeSpan jobFrequency, Action action);
         IDisposable SchedulePeriodic(TimeSpan jobFrequency, Func<Task> action);
         IDisposable SchedulePeriodic(TimeSpan jobFrequency, TimeSpan? lifetime, Func<Task> action);
    }
}
