using System;
using System.Threading;


namespace GarlaTro.UI.Contracts
{
	/// <summary>
	/// Functionality to add events and execute an action once (immediately if already destroyed).
	/// </summary>
	public static class EventExtensions
	{
		/// <summary>
		/// Registers for the ID's Destroyed event. If the component has already been destroyed, the action will execute immediately.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="check">Delegate used to determine if the item has already been destroyed.</param>
		/// <param name="subscribe">Delegate to hook the event.</param>
		/// <param name="unsubscribeAction">Delegate to unhook the event.</param>
		/// <param name="onFirst">The action to execute once.</param>
		/// <returns>Closure to unmark event.</returns>
		public static IDisposable OnFirstEvent<T>( T item, Predicate<T> check, Action<T, EventHandler> subscribe, Action<T, EventHandler> unsubscribeAction, Action<T> onFirst )
		{
			// Adapts the handler to a plain EventHandler; see ControllerSubscription for the
			// once-only rules.
			return new ControllerSubscription<T, EventHandler, EventArgs>( item, check, target => new EventHandler( target ), subscribe, unsubscribeAction, onFirst );
		}


		/// <summary>
		/// Registers for the ID's Destroyed event. If the component has already been destroyed, the action will execute immediately.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="check">Delegate used to determine if the item has already been destroyed.</param>
		/// <param name="subscribe">Delegate to hook the event.</param>
		/// <param name="unsubscribeAction">Delegate to unhook the event.</param>
		/// <param name="onFirst">The action to execute once.</param>
		/// <returns>Closure to unmark event.</returns>
		public static IDisposable OnFirstEvent<T, TEventArgs>( T item, Predicate<T> check, Action<T, EventHandler<TEventArgs>> subscribe, Action<T, EventHandler<TEventArgs>> unsubscribeAction, Action<T> onFirst )
			where TEventArgs : EventArgs
		{
			// Use when the event carries a typed EventHandler<TEventArgs>.
			return new ControllerSubscription<T, EventHandler<TEventArgs>, TEventArgs>( item, check, target => new EventHandler<TEventArgs>( target ), subscribe, unsubscribeAction, onFirst );
		}


		/// <summary>
		/// Registers for the ID's Destroyed event. If the component has already been destroyed, the action will execute immediately.
		/// </summary>
		/// <param name="item">The target.</param>
		/// <param name="check">Delegate used to determine if the target has already been destroyed.</param>
		/// <param name="delegateFactory">Delegate to create the event delegate.</param>
		/// <param name="subscribe">Delegate to hook the target's Destroyed event.</param>
		/// <param name="unsubscribeAction">Delegate to unhook the event.</param>
		/// <param name="onFirst">The action to execute once.</param>
		/// <returns>Closure to unmark target.</returns>
		public static IDisposable OnFirstEvent<T, TEventDelegate, TEventArgs>( T item, Predicate<T> check, Func<Action<Object, TEventArgs>, TEventDelegate> delegateFactory, Action<T, TEventDelegate> subscribe, Action<T, TEventDelegate> unsubscribeAction, Action<T> onFirst )
			where TEventArgs : EventArgs
		{
			// The factory lets callers hook events whose delegate type is not EventHandler.
			return new ControllerSubscription<T, TEventDelegate, TEventArgs>( item, check, delegateFactory, subscribe, unsubscribeAction, onFirst );
		}


		/// <summary>
		/// Container that listens for the Destroyed event of a controller.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <typeparam name="TDelegate"></typeparam>
		/// <typeparam name="TEventArgs"></typeparam>
		private sealed class ControllerSubscription<T, TDelegate, TEventArgs> : IDisposable
		{
			private readonly T 					_controller;
			private readonly TDelegate	 		_delegate;
			private readonly Action<T, TDelegate> _unsubscribeAction;
			/// <summary>
			/// Not readonly: it is swapped to null exactly once, which is what makes the action run
			/// at most once.
			/// </summary>
			private Action<T>		 			_action;


			public ControllerSubscription( T controller, Predicate<T> check, Func<Action<Object, TEventArgs>, TDelegate> delegateFactory, Action<T, TDelegate> subscribe, Action<T, TDelegate> unsubscribeAction, Action<T> action )
			{
				_action = action;
				_controller = controller;
				_unsubscribeAction = unsubscribeAction;
				_delegate = delegateFactory( ControllerDestroyed );

				// Subscribing before the check closes the gap where the event fires between them;
				// if the check had come first, a destroy in that window would be missed.
				subscribe( _controller, _delegate );

				// Already in the target state: unhook at once and run the action synchronously
				// inside the constructor.
				if( check( _controller ) )
				{
					// A second unhook may follow in ExecuteAction, so unsubscribe must tolerate
					// removing a handler that is no longer attached.
					unsubscribeAction( _controller, _delegate );
					ExecuteAction();
				}
			}


			/// <summary>
			/// No longer interested in listening for the destoryed event.
			/// </summary>
			public void Dispose()
			{
				// Clearing the action after unhooking means a raise already in progress on another
				// thread finds null and does nothing.
				_unsubscribeAction( _controller, _delegate );
				Interlocked.Exchange( ref _action, null );
			}


			/// <summary>
			/// Controller was destroyed event handler.
			/// </summary>
			/// <param name="sender">The sender.</param>
			/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
			private void ControllerDestroyed( Object sender, TEventArgs e )
			{
				ExecuteAction();
			}


			private void ExecuteAction()
			{
				// Atomic take-and-clear, so concurrent event raises, the constructor path and
				// Dispose run the action at most once between them.
				Action<T> action = Interlocked.Exchange( ref _action, null );
				if( action != null )
				{
					// Unhooks before calling the action so an exception from it cannot leave the
					// handler attached.
					_unsubscribeAction( _controller, _delegate );
					action( _controller );
				}
			}
		}
	}
}
