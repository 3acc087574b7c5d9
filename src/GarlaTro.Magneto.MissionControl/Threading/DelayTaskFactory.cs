/*
 * Produces tasks that complete after a given delay, each driven by a one-shot timer that a
 * concurrent dictionary holds under a unique index until the timer's callback removes it and
 * completes the task.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
namespace GarlaTro.Magneto.MissionControl.Threading
{
	internal sealed class DelayTaskFactory : IDelayTaskFactory
	{
		private readonly ConcurrentDictionary<int, Timer> _timers = new ConcurrentDictionary<int, Timer>();
		private int _timerIndex;

		public Task Delay(TimeSpan delay)
		{
			int index = Interlocked.Increment(ref _timerIndex);
			var task = new TaskCompletionSource<int>();
			Timer timer = new Timer(_ =>
			{
				Timer removedTimer;
				_timers.TryRemove(index, out removedTimer);
				task.TrySetResult(0);
			}, null, delay, TimeSpan.FromMilliseconds(-1));
			
			_timers.TryAdd(index, timer);
			return task.Task;
		}
	}
}
