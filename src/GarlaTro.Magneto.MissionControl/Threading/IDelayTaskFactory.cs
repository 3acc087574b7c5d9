/*
 * Creates a task that completes after the given time span.
 */
using System;
using System.Threading.Tasks;

namespace GarlaTro.Magneto.MissionControl.Threading
{
    public interface IDelayTaskFactory
    {
        Task Delay(TimeSpan delay);
    }

}
