using System;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client
{
	/// <summary>
	/// Gives the client's proxies their timeout tokens.
	/// </summary>
	internal interface ITimeService
	{
		/// <summary>
		/// A token that is cancelled once the timeout has elapsed; the caller disposes it.
		/// </summary>
		NormalizedCancellationToken GetTimeoutCancellationSource(TimeSpan timeout);
	}
}
