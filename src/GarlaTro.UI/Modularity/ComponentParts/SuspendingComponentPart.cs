/*
 * Reports a window as suspended one timer interval after it is hidden or minimized. A visibility
 * or window-state change moves the state from None to Suspending and starts the timer. The next
 * tick turns Suspending into Suspended and raises IsSuspendedChanged (false, true). Showing or
 * restoring the window returns the state to None: it stops a pending timer, or raises (true,
 * false) if the window was already suspended. On close, all handlers are removed and the timer is
 * disposed.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using System.Windows;
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;
	using UI.Windows;

	public sealed class SuspendingComponentPart : ISuspendingComponentPart
	{
		private readonly IWindow _window;
		private readonly ITimer _timer;
		/// <summary>
		/// Only None, Suspending or Suspended is ever stored, never a combination, and every read
		/// and write happens under a lock on the timer.
		/// </summary>
		private State _state;

		[Flags]
		private enum State
		{
			None = 0x0,
			Suspending = 0x1,
			Suspended = 0x2
		}

		public SuspendingComponentPart(IWindow window, ITimer timer)
		{
			_timer = timer;
			_window = window;
			_timer.Tick += TimerTick;
			_window.Closed += Closed;
			_window.IsVisibleChanged += IsVisibleChanged;
			_window.WindowStateChanged += WindowStateChanged;
		}

		public event EventHandler<PropertyChangedEventArgs<bool>> IsSuspendedChanged;

		public bool IsSuspended
		{
			get
			{
				lock (_timer)
				{
					return _state.HasFlag(State.Suspended);
				}
			}
		}

		private void Closed(object sender, EventArgs e)
		{
			_window.Closed -= Closed;
			_window.IsVisibleChanged -= IsVisibleChanged;
			_window.WindowStateChanged -= WindowStateChanged;
			_timer.Tick -= TimerTick;
			_timer.Dispose();
		}

		private void WindowStateChanged(object sender, EventArgs e)
		{
			OnStateChanged();
		}

		private void IsVisibleChanged(object sender, PropertyChangedEventArgs<bool> e)
		{
			OnStateChanged();
		}

		private void TimerTick(object sender, EventArgs e)
		{
			PropertyChangedEventArgs<bool> changedArguments = null;

			lock (_timer)
			{
				// Checked under the lock, so a tick that arrives after Resume has reset the state,
				// or while the state is already Suspended, does nothing.
				if (_state == State.Suspending)
				{
					_state = State.Suspended;
					changedArguments = new PropertyChangedEventArgs<bool>(false, true);
				}
			}

			// Raised outside the lock; null arguments mean nothing changed and are ignored.
			OnIsSuspendedChanged(changedArguments);
		}

		private void OnIsSuspendedChanged(PropertyChangedEventArgs<bool> arguments)
		{
			var handler = IsSuspendedChanged;

			if ((handler != null) && (arguments != null))
			{
				handler(this, arguments);
			}
		}

		private void OnStateChanged()
		{
			if (_window.IsVisible && (_window.WindowState != WindowState.Minimized))
			{
				Resume();
			}
			else // !_window.IsVisible || (_window.WindowState == WindowState.Minimized)
			{
				Suspend();
			}
		}

		private void Resume()
		{
			PropertyChangedEventArgs<bool> changedArguments = null;

			lock (_timer)
			{
				switch (_state)
				{
					// Suspended raises (true, false). Suspending only stops the timer and raises
					// nothing, because IsSuspended never became true.
					case State.Suspended:
						{
							_state = State.None;
							changedArguments = new PropertyChangedEventArgs<bool>(true, false);
						}
						break;
					case State.Suspending:
						{
							_state = State.None;
							_timer.Stop();
						}
						break;
				}
			}

			OnIsSuspendedChanged(changedArguments);
		}

		private void Suspend()
		{
			lock (_timer)
			{
				// Only None starts a suspension, so hiding again while Suspending or Suspended
				// keeps the current state and timer.
				if (_state == State.None)
				{
					_state = State.Suspending;
					_timer.Start();
				}
			}
		}
	}
}
