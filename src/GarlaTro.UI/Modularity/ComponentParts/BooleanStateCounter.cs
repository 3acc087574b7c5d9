using System;
using System.Threading;
using BrariVan.Common;

namespace GarlaTro.UI.Modularity.ComponentParts
{
	/// <summary>
	/// The boolean state counter
	/// </summary>
	public sealed class BooleanStateCounter
	{
		private readonly Action<bool> _onStateUpdated;

		/// <summary>
		/// Counts the undisposed keepers. The reported state is false while this is above zero.
		/// </summary>
		private int _count;

		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanStateCounter"/> class.
		/// </summary>
		/// <param name="onStateUpdated">The on state updated function.</param>
		public BooleanStateCounter(Action<bool> onStateUpdated)
		{
			Guard.ArgumentIsNotNull(onStateUpdated, "onStateUpdated");

			_onStateUpdated = onStateUpdated;
			_count = 0;
		}

		/// <summary>
		/// Sets the boolean value to false while the result of the function is not disposed.
		/// </summary>
		/// <returns>The instance that can return value to the original state.</returns>
		public IDisposable SetFalse()
		{
			Increment();
			return new BooleanStateKeeper(this);
		}

		private void Increment()
		{
			// Only the change from zero to one reports false, so nested calls do not report it
			// again.
			if (Interlocked.Increment(ref _count) == 1 && _onStateUpdated != null)
			{
				_onStateUpdated(false);
			}
		}

		private void Decrement()
		{
			// Only the return to zero reports true. For example, with three keepers, only the
			// third Dispose re-enables.
			if (Interlocked.Decrement(ref _count) == 0 && _onStateUpdated != null)
			{
				_onStateUpdated(true);
			}
		}

		#region Nested type: BooleanStateKeeper

		internal sealed class BooleanStateKeeper : IDisposable
		{
			private BooleanStateCounter _counter;

			public BooleanStateKeeper(BooleanStateCounter counter)
			{
				_counter = counter;
			}

			#region IDisposable Members

			public void Dispose()
			{
				// The exchange makes Dispose run its decrement at most once, even when Dispose is
				// called twice or concurrently.
				BooleanStateCounter counter = Interlocked.Exchange(ref _counter, null);

				if (counter != null)
				{
					counter.Decrement();
				}
			}

			#endregion
		}

		#endregion
	}
}
