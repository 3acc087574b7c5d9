/*
 * Process-wide ITimeService with one instance created in the static constructor; it hands out
 * Nito.AsyncEx tokens that cancel once the given timeout elapses.
 */
using System;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client
{
	internal class TimeService : ITimeService
	{
		static TimeService()
		{
			Instance = new TimeService();
		}

		public static ITimeService Instance
		{
			get { return instance; }
			private set { instance = value; }
		}

		public NormalizedCancellationToken GetTimeoutCancellationSource(TimeSpan timeout)
		{
			return CancellationTokenHelpers.Timeout(timeout);
		}

		private static ITimeService instance;
	}
}
