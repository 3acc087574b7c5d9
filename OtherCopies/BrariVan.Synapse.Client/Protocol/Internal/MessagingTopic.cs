/*
 * Gives one handler its own view of a protocol channel that is shared with other topics. Incoming
 * messages reach the topic only when pushed through PutToInbox, while outgoing writes pass
 * straight to the shared channel. The factory builds the messaging channel over a private
 * ChannelWithInbox wrapper, and Perform runs the handler once over it. Both the wrapper and the
 * messaging channel are registered with the topic's disposer. Disposing the wrapper closes its
 * inbox and reports it on Disconnected.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

using BrariVan.Synapse.Model.Contracts;
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Messaging.Serialization;

using Common.Logging;
using BrariVan.Synapse.Client.Protocol.Internal;
using BrariVan.Synapse.Messaging;
using Nito.AsyncEx;


namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class MessagingTopic<T> : IMessagingTopic<T>
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        private readonly IMessagingHandler<T> _handler;
        private readonly IMessagingChannel _messagingChannel;
        private readonly ChannelWithInbox _topicChannel;
        private readonly Disposer _disposer;

        /// <summary>
        /// Holds 0 until Perform first runs and 1 afterwards; it is swapped atomically so that two
        /// concurrent callers cannot both start the handler.
        /// </summary>
        private int _started;

        public MessagingTopic(Guid id, IProtocolChannel protocolChannel,
            IMessagingHandler<T> handler, IMessagingChannelFactory messagingChannelFactory )
        {
            Id = id;
            _handler = handler;

            // The disposer is created first so the wrapper and the messaging channel can be
            // registered with it as they are built.
            _disposer = new Disposer(this);

            _topicChannel = new ChannelWithInbox(protocolChannel);
            _disposer.AddResource(_topicChannel);

            // The messaging channel is built over the wrapper rather than the raw protocol
            // channel, so its reads come only from this topic's inbox.
            _messagingChannel = messagingChannelFactory.Create(Id, _topicChannel);
            _disposer.AddResource(_messagingChannel);
        }

        public Guid Id { get; private set; }

        /// <summary>
        /// This follows the handler's task, not the topic's disposal.
        /// </summary>
        public Task Completion {
            get { return _handler.Completion; }
        }

        public async Task PutToInbox(EnvelopeMessage message)
        {
            using( await _disposer.AccureDisposableLockAsync())
                await _topicChannel.PutToInbox(message);
        }

        public async Task<T> Perform(System.Threading.CancellationToken cancellationToken)
        {
            using (_disposer.AccureDisposableLock(cancellationToken))
            {
                // Exchange returns the previous value: the first call sees 0 and sets 1, and any
                // later call sees 1 and throws.
                if (Interlocked.Exchange(ref this._started, 1) == 1)
                    throw new InvalidOperationException("Topic already started");

                // The combined token stops the handler when either the caller cancels or the
                // topic's disposer token fires.
                using (var cancellation = CancellationTokenExtensions.Combine(cancellationToken, this._disposer.CancellationToken))
                {
                    Log.DebugFormat("Topic {0} starting", Id);
                    var result = await _handler.Perform(_messagingChannel, cancellation.Token);
                    Log.DebugFormat("Topic {0} completed", Id);
                    return result;
                }
            }
        }

        public void Dispose()
        {
            _disposer.Dispose();
        }

        public async Task DisposeAsync()
        {
            await _disposer.DisposeAsync();
        }

        private sealed class ChannelWithInbox : IProtocolChannel
        {
            private readonly IProtocolChannel _innerChannel;
            private readonly Disposer _disposer;

            /// <summary>
            /// PutToInbox fills this queue and ReadMessage drains it.
            /// </summary>
            private readonly AsyncProducerConsumerQueue<EnvelopeMessage> _inbox =
                new AsyncProducerConsumerQueue<EnvelopeMessage>();

            /// <summary>
            /// A replay buffer of one lets a subscriber that arrives after disposal still receive
            /// the disconnect value and the completion.
            /// </summary>
            private readonly ReplaySubject<IProtocolChannel> _disconnected = new ReplaySubject<IProtocolChannel>(1);

            public ChannelWithInbox( IProtocolChannel innerChannel)
            {
                _innerChannel = innerChannel;
                _disposer = new Disposer(this, DisposeInternal);
            }

            public IObservable<IProtocolChannel> Disconnected
            {
                get { return _disconnected; }
            }

            public async Task PutToInbox(EnvelopeMessage message)
            {
                using (await _disposer.AccureDisposableLockAsync())
                {
                    // Only the disposer's token is passed, so a pending put ends when the wrapper
                    // is disposed, not when a caller cancels.
                    await _inbox.EnqueueAsync(message, _disposer.CancellationToken);
                }
            }

            public async Task WriteMessage(EnvelopeMessage message, CancellationToken cancellationToken)
            {
                using (await _disposer.AccureDisposableLockAsync(cancellationToken))
                using (var cancellation = cancellationToken.Combine(_disposer.CancellationToken))
                {
                    // Writes skip the inbox and go to the shared inner channel.
                    await _innerChannel.WriteMessage(message, cancellation.Token);
                }
            }
            public async Task<EnvelopeMessage> ReadMessage(CancellationToken cancellationToken)
            {
                using (await _disposer.AccureDisposableLockAsync(cancellationToken))
                using (var cancellation = cancellationToken.Combine(_disposer.CancellationToken))
                {
                    // Reads never touch the inner channel; the message comes from the inbox, and
                    // the method yields once before returning it.
                    var result = await _inbox.DequeueOnNewThreadAsync(cancellation.Token);
                    await TaskEx.Yield();
                    return result;
                }
            }

            public void Dispose()
            {
                _disposer.Dispose();
            }

            public Task DisposeAsync()
            {
                return _disposer.DisposeAsync();
            }

            /// <summary>
            /// Closes the inbox to further adds, then emits this wrapper once and completes
            /// Disconnected. The shared inner channel is left undisposed.
            /// </summary>
            private void DisposeInternal()
            {
                _inbox.CompleteAdding();
                _disconnected.OnNext(this);
                _disconnected.OnCompleted();

            }
        }
    }
}
