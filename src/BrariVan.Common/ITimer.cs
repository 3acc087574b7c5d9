/*
 * A disposable timer that raises Tick at a settable interval.
 */
using System;

namespace BrariVan.Common
{
	public interface ITimer : IDisposable
	{
		event EventHandler<EventArgs> Tick;
		TimeSpan Interval { get; set; }
		bool IsRunning { get; }
		void Start();
		void Stop();
	}
}
