/*
 * Counts nested suspensions atomically, and IsSuspended stays true until every handle returned by
 * Suspend is disposed.
 */
using System.Threading;
using System.Windows.Controls;

namespace BrariVan.Controls
{
	#region Using Directives

	using System;
	using System.Reactive;
	using System.Reactive.Disposables;

	#endregion

	internal sealed class SuspendController
	{
		private int _suspendCounter;

		public bool IsSuspended
		{
			// Exchanging -1 for -1 never changes the counter; it only reads it atomically.
			get { return Interlocked.CompareExchange(ref this._suspendCounter, -1, -1) > 0; }
		}

		public IDisposable Suspend()
		{
			Interlocked.Increment(ref this._suspendCounter);

			return Disposable.Create(() => Interlocked.Decrement(ref this._suspendCounter));
		}
	}
}
