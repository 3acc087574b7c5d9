/*
 * Runs a communication object's lifecycle as a state machine, checking every state change against
 * StateTransitionMap. Open and Close wrap the subclass's OnOpen and OnClose between two state
 * moves. Subclasses call Fault when background work fails. Each accepted move is pushed to an
 * optional observer, which is completed on Dispose and then dropped.
 */
using System;
using System.Linq;
using System.Threading;
using Common.Logging;

namespace BrariVan.Synapse.Transport
{
	public abstract class BaseCommunicationObject : ICommunicationObject
	{
		/// <summary>
		/// Shared by all instances, so the Interlocked.Increment in the constructor gives each
		/// object a distinct Id within the process, starting at 1.
		/// </summary>
		private static       long              _lastId;
		private readonly     ReaderWriterLockSlim _transitionLock;
		private readonly     ILog                 _logger;
		private              IObserver<CommunicationState> _stateObserver;
		private              CommunicationState    _state;
		private              bool                 _disposed;

		protected BaseCommunicationObject(IObserver<CommunicationState> observer, ILog logger)
		{
			_transitionLock = new ReaderWriterLockSlim();
			Id              = Interlocked.Increment(ref _lastId);
			_state          = CommunicationState.Created;
			_stateObserver  = observer;
			_logger         = logger;
		}

		public long Id { get; private set; }

		public CommunicationState State
		{
			get
			{
				_transitionLock.EnterReadLock();
				try
				{
					return _state;
				}
				finally
				{
					_transitionLock.ExitReadLock();
				}
			}
		}

		public void Open()
		{
			// A disposed object, a rejected transition or a throw from OnOpen does not reach the
			// caller; the object moves to Faulted and the observer gets OnError.
			try
			{
				ThrowIfDisposed();
				MoveNext(CommunicationState.Opening);
				OnOpen();
				MoveNext(CommunicationState.Opened);
			}
			catch (Exception exception)
			{
				MoveNext(CommunicationState.Faulted);
				NotifyOnException(exception);
			}
		}

		public void Close()
		{
			try
			{
				ThrowIfDisposed();
				MoveNext(CommunicationState.Closing);
				OnClose();
				MoveNext(CommunicationState.Closed);
			}
			catch (Exception exception)
			{
				MoveNext(CommunicationState.Faulted);
				NotifyOnException(exception);
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected abstract void OnOpen();
		protected abstract void OnClose();

		public override string ToString()
		{
			var stateName = Enum.GetName(typeof(CommunicationState), _state);
			return $"Connection({Id:X},{(_disposed ? "Disposed" : stateName)})";
		}

		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			// Set before the observer is completed, so a second Dispose returns early and
			// OnCompleted runs at most once.
			_disposed = true;

			if (disposing)
			{
				if (_stateObserver != null)
				{
					_stateObserver.OnCompleted();
					_stateObserver = null;
				}
			}
		}

		protected void NotifyOnException(Exception exception)
		{
			_logger.Error(x => x($"Communication exception: {exception.Message}"), exception);
			_stateObserver?.OnError(exception);
		}

		protected void NotifyOnStateChanged()
		{
			_logger.Trace(handler => handler($"Communication state changed to: {_state}"));
			_stateObserver?.OnNext(_state);
		}

		protected void Fault()
		{
			_logger.Info(x => x("Communication object {0:X} went to Faulted state", Id));
			MoveNext(CommunicationState.Faulted);
		}

		private void MoveNext(CommunicationState nextState)
		{
			_transitionLock.EnterWriteLock();
			try
			{
				// Moving to the current state is a silent no-op, so repeated Fault calls do not
				// throw.
				if (_state == nextState)
					return;

				var canOpen = StateTransitionMap.Map.Any(x => x.Key == _state && x.Value == nextState);
				if (!canOpen)
				{
					var message = $"Invalid state transition: from {_state} to {nextState}";
					_logger.Error(message);
					throw new InvalidOperationException(message);
				}

				_state = nextState;
			}
			finally
			{
				_transitionLock.ExitWriteLock();
			}
			// Raised after the write lock is released, so an observer that reads State from its
			// handler does not re-enter the lock on the same thread.
			NotifyOnStateChanged();
		}

		private void ThrowIfDisposed()
		{
			if (_disposed)
			{
				var fullName = GetType().FullName;
				_logger.Error(x => x($"Using of a disposed communication object: {fullName}"));
				throw new ObjectDisposedException(fullName);
			}
		}
	}
}
