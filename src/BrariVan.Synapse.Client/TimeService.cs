/*
 * Exposes one shared ITimeService, built by the static constructor before any member is used,
 * whose single method returns a NormalizedCancellationToken from CancellationTokenHelpers.Timeout
 * for the given TimeSpan.
 */
#region Using Directives

using System;

using Nito.AsyncEx;

#endregion

namespace BrariVan.Synapse.Client
{
	internal class TimeService : ITimeService
	{
		#region Fields

		private static ITimeService _instance;

		#endregion

		#region Constructors

		static TimeService()
		{
			Instance = new TimeService();
		}

		#endregion

		#region Properties

		public static ITimeService Instance
		{
			// Only the static constructor assigns _instance, through the private setter, so every
			// caller gets the same instance.
			get { return _instance ?? throw new System.InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.ITimeService BrariVan.Synapse.Client.TimeService::Instance()' is null."); }
			private set { _instance = value; }
		}

		#endregion

		#region Methods

		public NormalizedCancellationToken GetTimeoutCancellationSource(TimeSpan timeout)
		{
			return CancellationTokenHelpers.Timeout(timeout) ?? throw new System.InvalidOperationException("[NullGuard] Return value of method 'Nito.AsyncEx.NormalizedCancellationToken BrariVan.Synapse.Client.TimeService::GetTimeoutCancellationSource(System.TimeSpan)' is null.");
		}

		#endregion
	}
}
