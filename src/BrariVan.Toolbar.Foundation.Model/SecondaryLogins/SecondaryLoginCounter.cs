/*
 * Gives each user login a stable number. The counter starts at 1 and is incremented before use, so
 * the first login seen gets 2, the next 3, and so on.
 */
using System.Collections.Concurrent;
using System.Threading;
using BrariVan.Toolbar.Domain.Shared;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.SecondaryLogins;

namespace BrariVan.Toolbar.Foundation.Model.SecondaryLogins
{
	[ManualRegistration]
	internal class SecondaryLoginCounter : ISecondaryLoginCounter
	{
		private int _counter = 1;

		private readonly ConcurrentDictionary<string, int> _sessions = new ConcurrentDictionary<string, int>();

		public int GetSessionNumber(ISession session)
		{
			// Under contention GetOrAdd may run the factory more than once, so a number can be
			// skipped.
			return _sessions.GetOrAdd(session.UserLogin, _ =>
				Interlocked.Increment(ref _counter));
		}
	}
}
