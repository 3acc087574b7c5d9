/*
 * Represents one request conversation identified by Id. The topic wraps the shared protocol
 * channel in ChannelWithInbox, so writes go to the shared channel while reads come only from a
 * private inbox filled by the context's routing. The handler talks to a messaging channel built
 * over that decorator, and Perform runs the handler once. Completion is the handler's completion,
 * and disposing the topic disposes the registered decorator and messaging channel, which ends the
 * inbox.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Nito.AsyncEx;
using DB.ProtoBuf.Common;
using Guid = System.Guid;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    using ProtocolV1 = Messaging.ProtocolV1;

    internal sealed class MessagingTopic<T> : IMessagingTopic<T>
    {
        private static readonly ILog Log = LogManager.GetLogger<MessagingTopic<T>>();

        private readonly IMessagingHandler<T> _handler;
        private readonly IMessagingChannel _messagingChannel;
        private readonly ChannelWithInbox _topicChannel;
        private readonly Disposer _disposer;

        /// <summary>
        /// 0 until Perform runs, then 1; Interlocked.Exchange makes every Perform after the first
        /// throw, even under racing calls.
        /// </summary>
        private int _started;

        public MessagingTopic(
            Guid id, 
            IProtocolChannel protocolChannel, 
            IMessagingHandler<T> handler,
            IMessagingChannelFactory messagingChannelFactory)
        {
            Id = id;
            _handler = handler;
            _disposer = new Disposer(this);

            _topicChannel = new ChannelWithInbox(protocolChannel);

            _disposer.AddResource(_topicChannel);

            // Built over the decorator rather than the shared channel, so its reads see only
            // messages routed to this topic.
            _messagingChannel = messagingChannelFactory.Create(Id, _topicChannel);
            _disposer.AddResource(_messagingChannel);
        }

        public Guid Id { get; private set; }

        public Task Completion
        {
            get { return _handler.Completion; }
        }

        public async Task PutToInbox(ProtocolV1.EnvelopeMessage message)
        {
            using(await _disposer.AccureDisposableLockAsync(CancellationToken.None)) 
            {
                await _topicChannel.PutToInbox(message);
            }
        }

        public async Task<T> Perform(CancellationToken cancellationToken)
        {
            using(_disposer.AccureDisposableLock(cancellationToken))
            {
                if(Interlocked.Exchange(ref _started, 1) == 1) 
                    throw new InvalidOperationException("Topic already started");

                using(var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
                {
                    Log.DebugFormat("Topic {0} starting", Id);

                    var result = await _handler.Perform(_messagingChannel, combinedCancellation.Token);

                    Log.DebugFormat("Topic {0} completed", Id);

                    return result;
                }
            }
        }

        #region Initialization and Disposing

        public void Dispose() => _disposer.Dispose();

        public async Task DisposeAsync() => await _disposer.DisposeAsync();

        #endregion

        #region Outgoing Channel Decorator

        /// <summary>
        /// Keeps the inner channel for writes but gives each topic its own reads and disconnect
        /// signal, so many topics share one connection without reading each other's messages.
        /// </summary>
        private sealed class ChannelWithInbox : IProtocolChannel
        {
            private readonly IProtocolChannel _innerChannel;
            private readonly Disposer _disposer;

            /// <summary>
            /// Filled by PutToInbox from the context's routing and drained by ReadMessage.
            /// </summary>
            private readonly AsyncProducerConsumerQueue<ProtocolV1.EnvelopeMessage> _inbox =
                new AsyncProducerConsumerQueue<ProtocolV1.EnvelopeMessage>();

            /// <summary>
            /// Replays its last value, so a subscriber arriving after disposal still sees the
            /// disconnect and the completion.
            /// </summary>
            private readonly ReplaySubject<IProtocolChannel> _disconnected =
                new ReplaySubject<IProtocolChannel>(1);

            public ChannelWithInbox(IProtocolChannel innerChannel)
            {
                _innerChannel = innerChannel;
                _disposer = new Disposer(this, DisposeInternal);
            }

            public IObservable<IProtocolChannel> Disconnected
            {
                get { return _disconnected; }
            }

            public async Task PutToInbox(ProtocolV1.EnvelopeMessage message)
            {
                using(await _disposer.AccureDisposableLockAsync())
                {
                    await _inbox.EnqueueAsync(message, _disposer.CancellationToken);
                }
            }

            public async Task WriteMessage(ProtocolV1.EnvelopeMessage message, CancellationToken cancellationToken)
            {
                using(await _disposer.AccureDisposableLockAsync(cancellationToken))
                using(var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
                {
                    await _innerChannel.WriteMessage(message, combinedCancellation.Token);
                }
            }

            public async Task<ProtocolV1.EnvelopeMessage> ReadMessage(CancellationToken cancellationToken)
            {
                using(await _disposer.AccureDisposableLockAsync(cancellationToken))
                using(var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
                {
                    // Task.Yield makes the method resume asynchronously after dequeuing, so the
                    // reader's continuation does not run inline on the path that completed the
                    // dequeue.
                    var message = await _inbox.DequeueOnNewThreadAsync(combinedCancellation.Token);
                    await Task.Yield();
                    return message;
                }
            }

            #region Initialization and Disposing

            public void Dispose() => _disposer.Dispose();

            public async Task DisposeAsync() => await _disposer.DisposeAsync();

            /// <summary>
            /// Completing the inbox stops further adds, then subscribers see this channel
            /// disconnect and the stream complete; the shared inner channel is not disposed here.
            /// </summary>
            private void DisposeInternal()
            {
                _inbox.CompleteAdding();

                _disconnected.OnNext(this);
                _disconnected.OnCompleted();
            }

            #endregion
        }

        #endregion
    }
}
