/*
 * Tracks the server's lifecycle as a small state machine and lets only the moves listed in Map
 * happen. From Created the server may go to Connected or Disposed; from Connected to Faulted or
 * Disposed; from Faulted only to Disposed. MoveConnected and MoveFaulted check the move under a
 * write lock and throw if it is not listed. Dispose closes a latch instead of passing through Map,
 * and CurrentState treats a closed latch as Disposed whatever _state holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using BrariVan.Common.Threading;

using BrariVan.Synapse.Threading;

using JetBrains.Annotations;

namespace BrariVan.Synapse.Messaging.Server
{
    /// <summary>
    /// Represents the possible server communication state.
    /// </summary>
    internal sealed class MessagingServerCommunicationStateSwitch : IDisposable
    {
        /// <summary>
        /// The map of possible transitions.
        /// </summary>
        [NotNull]
        private static readonly List<KeyValuePair<MessagingServerCommunicationState, MessagingServerCommunicationState>> Map =
            new List<KeyValuePair<MessagingServerCommunicationState, MessagingServerCommunicationState>>
            {
                new KeyValuePair<MessagingServerCommunicationState, MessagingServerCommunicationState>(MessagingServerCommunicationState.Created, MessagingServerCommunicationState.Connected),
                new KeyValuePair<MessagingServerCommunicationState, MessagingServerCommunicationState>(MessagingServerCommunicationState.Created, MessagingServerCommunicationState.Disposed),
                new KeyValuePair<MessagingServerCommunicationState, MessagingServerCommunicationState>(MessagingServerCommunicationState.Connected, MessagingServerCommunicationState.Faulted),
                new KeyValuePair<MessagingServerCommunicationState, MessagingServerCommunicationState>(MessagingServerCommunicationState.Connected, MessagingServerCommunicationState.Disposed),
                new KeyValuePair<MessagingServerCommunicationState, MessagingServerCommunicationState>(MessagingServerCommunicationState.Faulted, MessagingServerCommunicationState.Disposed),
            };

        /// <summary>
        /// Once closed, it makes CurrentState report Disposed and makes MoveNext throw
        /// ObjectDisposedException.
        /// </summary>
        [NotNull]
        private readonly Latch _disposedLatch;

        /// <summary>
        /// Taken for reading by CurrentState and for writing by MoveNext; Dispose writes _state
        /// without taking it.
        /// </summary>
        [NotNull]
        private readonly ReaderWriterLockSlim _transitionLock;

        private MessagingServerCommunicationState _state;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessagingServerCommunicationStateSwitch" /> class.
        /// </summary>
        [UsedImplicitly]
        public MessagingServerCommunicationStateSwitch() : this(MessagingServerCommunicationState.Created)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessagingServerCommunicationStateSwitch" /> class.
        /// </summary>
        /// <param name="initialState">The initial state.</param>
        internal MessagingServerCommunicationStateSwitch(MessagingServerCommunicationState initialState)
        {
            _disposedLatch = new Latch();
            _transitionLock = new ReaderWriterLockSlim();
            _state = initialState;
        }

        /// <summary>
        /// Gets the state of the current.
        /// </summary>
        /// <value>The state of the current.</value>
        public MessagingServerCommunicationState CurrentState
        {
            get
            {
                _transitionLock.EnterReadLock();
                try
                {
                    // The latch is checked first: for example, after Dispose this returns Disposed
                    // even if a reader sees _state still holding Connected.
                    return _disposedLatch.IsClosed ? MessagingServerCommunicationState.Disposed : _state;
                }
                finally
                {
                    _transitionLock.ExitReadLock();
                }
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // When TryEnter returns false, the call returns and leaves the state as it is.
            if (!_disposedLatch.TryEnter())
            {
                return;
            }

            // Set directly rather than through MoveNext, because Map has no method that leads to
            // Disposed.
            _state = MessagingServerCommunicationState.Disposed;
        }

        /// <summary>
        /// Connects the communication layer.
        /// </summary>
        public void MoveConnected()
        {
            MoveNext(MessagingServerCommunicationState.Connected);
        }

        /// <summary>
        /// Moves to faulted state.
        /// </summary>
        public void MoveFaulted()
        {
            MoveNext(MessagingServerCommunicationState.Faulted);
        }

        /// <summary>
        /// Moves the next.
        /// </summary>
        /// <param name="nextState">The next state.</param>
        /// <exception cref="System.InvalidOperationException">Invalid state transition: from {S1} to {S2}</exception>
        private void MoveNext(MessagingServerCommunicationState nextState)
        {
            // Checked before the write lock is taken, so a call after Dispose fails with
            // ObjectDisposedException instead of InvalidOperationException.
            if (_disposedLatch.IsClosed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            _transitionLock.EnterWriteLock();

            try
            {
                // The pair must match an entry in Map: Created→Connected passes, while
                // Connected→Connected (a second Start) has no entry and falls through to the
                // throw.
                if (Map.Any(x => x.Key == _state && x.Value == nextState))
                {
                    _state = nextState;
                    return;
                }

                // The message names both states, for example "from Faulted to Connected".
                throw new InvalidOperationException("Invalid state transition: from " + _state + " to " + nextState);
            }
            finally
            {
                _transitionLock.ExitWriteLock();
            }
        }
    }
}
