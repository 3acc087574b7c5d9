/*
 * Tracks in-flight request topics keyed by Guid and routes incoming envelope messages to them.
 * PerformRequest gets a topic from the factory, can seed it with an initial message, registers it
 * and awaits its result. RouteToActiveRequest finds topics by the message's RequestId. A
 * completion continuation removes and disposes each finished topic, and disposing the context
 * disposes any topics still registered.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using DB.ProtoBuf.Common;
using Nito.AsyncEx;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class MessagingContext : IMessagingContext
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Request callers, incoming-message routing and completion continuations all use this map,
        /// so it must handle concurrent access. The key is the Guid form of the envelope RequestId.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IMessagingTopic> _activeTopics =
            new ConcurrentDictionary<Guid, IMessagingTopic>();

        private readonly IMessagingTopicFactory _messagingTopicFactory;
        private readonly Disposer _disposer;

        public MessagingContext(IMessagingTopicFactory messagingTopicFactory)
        {
            _messagingTopicFactory = messagingTopicFactory;
            _disposer = new Disposer(this, DisposeInternalAsync);
        }

        public void Dispose()
        {
            _disposer.Dispose();
        }

        public async Task DisposeAsync()
        {
            await _disposer.DisposeAsync();
        }

        public async Task<T> PerformRequest<T>(IMessagingHandler<T> handler, CancellationToken cancellationToken)
        {
            return await PerformRequest(handler, null, cancellationToken);
        }

        public async Task<T> PerformRequest<T>(IMessagingHandler<T> handler, EnvelopeMessage initMessage, CancellationToken cancellationToken)
        {
            // The lock is held until the topic finishes. The combined token cancels the topic when
            // either the caller's token or _disposer.CancellationToken is signalled.
            using (var disposableLock = await _disposer.AccureDisposableLockAsync(cancellationToken))
            {
                using (var combinedCts = cancellationToken.Combine(_disposer.CancellationToken))
                {
                    var topic = await AddNewTopic(handler, initMessage);
                        
                    return await topic.Perform(combinedCts.Token);
                }
            }
        }

        public async Task RouteToActiveRequest(EnvelopeMessage message)
        {
            using (var disposableLock = await _disposer.AccureDisposableLockAsync())
            {
                // A message whose RequestId has no registered topic is logged and dropped. This
                // includes a message that arrives after its topic completed and was removed.
                var topicId = message.RequestId.Convert();

                IMessagingTopic topic;

                if (!_activeTopics.TryGetValue(topicId, out topic))
                {
                    Log.WarnFormat(
                        "Topic with id {0} not found, cannot route the message of type {1}",
                        topicId,
                        message.PayloadType);

                    return;
                }

                Log.DebugFormat(
                    "Routing message {0} to topic {1}",
                    message.PayloadType,
                    topicId);

                await topic.PutToInbox(message);
            }
        }

        private async Task<IMessagingTopic<T>> AddNewTopic<T>(
            IMessagingHandler<T> handler,
            [CanBeNull] EnvelopeMessage initMessage)
        {
            // With an init message, the topic reuses that request's id, so later messages with the
            // same RequestId reach it. Without one, a fresh Guid starts a new request.
            var topicId = (initMessage == null) ? Guid.NewGuid() : initMessage.RequestId.Convert();
            var topic = _messagingTopicFactory.Create(topicId, handler);

            // ExecuteSynchronously on the default scheduler runs the cleanup as soon as the topic
            // completes, whatever the outcome. CancellationToken.None keeps the continuation from
            // being cancelled.
            topic.Completion.ContinueWith(
                t => HandleCompletedTopic(topicId),
                CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default)
                .IgnoreContinuation();

            // The init message is queued before the topic is registered, so routing cannot place
            // another message ahead of it.
            if (initMessage != null)
            {
                await topic.PutToInbox(initMessage);
            }

            // The indexer replaces any topic already stored under the same id instead of throwing.
            _activeTopics[topicId] = topic;

            return topic;
        }

        private void HandleCompletedTopic(Guid id)
        {
            Log.DebugFormat("Removing completed topic {0} from the list of active topics", id);

            IMessagingTopic dummy;

            // TryRemove returns the topic so it can be disposed. Disposal is not awaited, and any
            // exception is only logged.
            if (_activeTopics.TryRemove(id, out dummy))
            {
                dummy.DisposeAsync().IgnoreContinuation(
                    Log,
                    "Exception while disposing completed topic");
            }
            else
            {
                Log.WarnFormat(
                    "Failed to remove topic {0} from the list of active topics: topic not found",
                    id);
            }
        }

        private async Task DisposeInternalAsync()
        {
            Log.Debug("Disposing all the active topics");

            try
            {
                // All topics are disposed concurrently. Clear runs only if none of them throws.
                // Failures are logged and swallowed, so disposing the context still completes.
                await TaskEx.WhenAll(
                    _activeTopics.Values.Select(x => x.DisposeAsync()));

                _activeTopics.Clear();
            }
            catch (AggregateException ex)
            {
                ex.Handle(innerEx =>
                {
                    Log.Warn("Exception while disposing active topic", innerEx);

                    return true;
                });
            }
            catch (Exception ex)
            {
                Log.Warn("Exception while disposing active topics", ex);
            }
        }
    }
}
