/*
 * Tracks the open request topics for one protocol channel, keyed by request id. PerformRequest
 * creates a topic for a handler, registers it in _activeTopics and runs it. RouteToActiveRequest
 * delivers each incoming envelope to the topic with the envelope's request id. A continuation on
 * each topic's completion removes and disposes it, and disposing the context disposes every topic
 * still open.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using JetBrains.Annotations;
using DB.ProtoBuf.Common;
using Guid = System.Guid;
using Nito.AsyncEx;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    using ProtocolV1 = Messaging.ProtocolV1;

    internal sealed class MessagingContext : IMessagingContext
    {
        private static readonly ILog Log = LogManager.GetLogger<MessagingContext>();
        private readonly IMessagingTopicFactory _messagingTopicFactory;

        /// <summary>
        /// Touched concurrently by requesting callers, the receiving loop's routing and completion
        /// continuations, hence the concurrent dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IMessagingTopic> _activeTopics = 
            new ConcurrentDictionary<Guid, IMessagingTopic>();

        private readonly Disposer _disposer;

        public MessagingContext([NotNull] IMessagingTopicFactory messagingTopicFactory)
        {
            _messagingTopicFactory = messagingTopicFactory;

            _disposer = new Disposer(this, DisposeInternalAsync);
        }

        public void Dispose() => _disposer.Dispose();

        public async Task DisposeAsync() => await _disposer.DisposeAsync();

        /// <summary>
        /// Outgoing request: with no init message the topic gets a new random id.
        /// </summary>
        public async Task<T> PerformRequest<T>(
            IMessagingHandler<T> handler,
            CancellationToken cancellationToken) =>
            await this.PerformRequest(handler, null, cancellationToken);

        /// <summary>
        /// With an init message, the topic takes that message's request id and receives it in its
        /// inbox before the handler starts.
        /// </summary>
        public async Task<T> PerformRequest<T>(
            IMessagingHandler<T> handler, 
            [CanBeNull] ProtocolV1.EnvelopeMessage initMessage, 
            CancellationToken cancellationToken)
        {
            using(await _disposer.AccureDisposableLockAsync(cancellationToken))
            using(var combinedCancellation = cancellationToken.Combine(_disposer.CancellationToken))
            {
                var topic = await AddNewTopic(handler, initMessage);
                var performTask = topic.Perform(combinedCancellation.Token);
                return await performTask;
            }
        }

        public async Task RouteToActiveRequest(ProtocolV1.EnvelopeMessage message)
        {
            using(await _disposer.AccureDisposableLockAsync())
            {
                var id = message.RequestId.Convert();

                // Messages for ids not present, for example ones arriving after the topic
                // completed and was removed, are logged and dropped.
                if(!_activeTopics.TryGetValue(id, out var topic))
                {
                    Log.WarnFormat(
                        "Topic with id {0} not found, cannot route the message of type {1}", 
                        id, 
                        message.PayloadType
                    );
                    return;
                }

                Log.DebugFormat("Routing message {0} to topic {1}", message.PayloadType, id);

                await topic.PutToInbox(message);
            }
        }

        private async Task<IMessagingTopic<T>> AddNewTopic<T>(
            IMessagingHandler<T> handler, 
            [CanBeNull] ProtocolV1.EnvelopeMessage initMessage)
        {
            // Example: an incoming request with RequestId X yields topic id X, so later messages
            // carrying X are routed to this same topic.
            var topicId = initMessage == null ? Guid.NewGuid() : initMessage.RequestId.Convert();

            var topic = _messagingTopicFactory.Create(topicId, handler);

            // Runs synchronously on the thread completing the handler, whatever the outcome:
            // success, fault or cancellation.
            topic.Completion.ContinueWith(
                t => HandleCompletedTopic(topicId),
                CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default
            ).IgnoreContinuation();
            
            if(initMessage != null)
                await topic.PutToInbox(initMessage); // should not block here as this is the first message

            // Stored only after the init message is queued, so routing cannot reach the topic
            // earlier; an existing entry under the same id is overwritten.
            _activeTopics[topicId] = topic;
            
            return topic;
        }

        private void HandleCompletedTopic(Guid id)
        {
            Log.DebugFormat("Removing completed topic {0} from the list of active topics", id);

            // If the id is no longer present, only a warning is logged and nothing is disposed
            // here.
            if(_activeTopics.TryRemove(id, out var topic))
                topic.DisposeAsync().IgnoreContinuation(Log, "Exception while disposing completed topic");
            else
                Log.WarnFormat("Failed to remove topic {0} from the list of active topics: topic not found", id);
        }

        /// <summary>
        /// Disposes all open topics together; a failure is logged, not rethrown, and then the
        /// dictionary is left uncleared.
        /// </summary>
        private async Task DisposeInternalAsync()
        {
            Log.Debug("Disposing all the active topics");

            try
            {
                await Task.WhenAll(
                    _activeTopics.Values.Select(x => x.DisposeAsync()));

                _activeTopics.Clear();
            }
            catch (AggregateException ex) // unwrap aggregate exceptions and log them one by one
            {
                ex.Handle(
                    innerEx => 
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
