/*
 * Receives request messages from the inbox transport and routes each one, through Accept, to the
 * matching Visit overload. An init request must come first. After it, a configure request creates
 * a context through the factory and registers it under the message id. Later requests with that id
 * are forwarded to the matching context method together with the raw payload. A dispose request
 * removes and disposes one context, while disposing the processor ends the inbox subscription and
 * disposes every context still registered. Log requests go to this class's logger and never reach
 * a context.
 */
using System;
using System.Collections.Concurrent;
using Common.Logging;
using BrariVan.Synapse.WebBrowser.Internal;
using BrariVan.Synapse.WebBrowser.Transport.Message;
using LogLevel = BrariVan.Synapse.WebBrowser.Transport.Message.LogLevel;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource
{
    internal sealed class MessageProcessor : IRequestMessageVisitor, IObserver<IRequestMessage>, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MessageProcessor));

        /// <summary>
        /// Contexts are keyed by the request message id. Entries are added only by configure
        /// requests and removed only by dispose requests or processor disposal.
        /// </summary>
        private readonly ConcurrentDictionary<string, ISynapseJsContext> _createdContexts;
        private readonly IDisposable _inboxSubscription;
        private bool _synapseInitialized;
        private readonly IOutboxTransport _outbox;
        private readonly ISynapseJsContextFactory _factory;

        public MessageProcessor(
                IInboxTransport inbox,
                IOutboxTransport outbox,
                ISynapseJsContextFactory factory)
        {
            _synapseInitialized = false;
            _createdContexts = new ConcurrentDictionary<string, ISynapseJsContext>();
            // Subscribing here means messages are delivered to this instance from construction
            // until Dispose.
            _inboxSubscription = inbox.Messages.Subscribe(this);
            _outbox = outbox;
            _factory = factory;
        }

        public void Dispose()
        {
            // The inbox subscription is always released. Before an init request arrives, nothing
            // else is done.
            _inboxSubscription.Dispose();
            if (!_synapseInitialized)
            {
                return;
            }

            foreach (var jsContext in _createdContexts.Values)
            {
                jsContext.Dispose();
            }

            _createdContexts.Clear();
        }

        public void OnCompleted()
        {
            Log.Info("Request message stream is completed");
        }

        public void OnError(Exception error)
        {
            // Inbox errors are only logged; no context is notified or disposed.
            Log.Error("Error in Inbox transport", error);
        }

        public void OnNext(IRequestMessage value)
        {
            // Exceptions from a Visit, such as a configure request before init, propagate out of
            // OnNext to the inbox source.
            value.Accept(this);
        }

        public void Visit(InitialiseRequestMessage message)
        {
            Log.Info("Handling Initialize()");
            if (_synapseInitialized)
            {
                // Repeated init requests are no-ops, and nothing in this class clears the flag
                // again.
                return;
            }

            _synapseInitialized = true;
        }

        public void Visit(ConfigureRequestMessage message)
        {
            // The context is registered before the payload is delivered, so the Configure call
            // below finds it. If the id is already taken, the newly created context is not stored
            // and the payload goes to the existing one.
            AddContext(message.Id);
            HandleMessage(message, context => context.Configure);
        }

        public void Visit(InvokeRequestMessage message)
        {
            HandleMessage(message, context => context.Invoke);
        }

        public void Visit(DiscoverByApplicationRequestMessage message)
        {
            HandleMessage(message, context => context.DiscoverByApplication);
        }

        public void Visit(DiscoverByActionRequestMessage message)
        {
            HandleMessage(message, context => context.DiscoverByAction);
        }

        public void Visit(DiscoverByInputRequestMessage message)
        {
            HandleMessage(message, context => context.DiscoverByInput);
        }

        public void Visit(DiscoverByInputOutputRequestMessage message)
        {
            HandleMessage(message, context => context.DiscoverByInputOutput);
        }

        public void Visit(DiscoverRequestMessage message)
        {
            HandleMessage(message, context => context.Discover);
        }

        public void Visit(DisposeRequestRequestMessage message)
        {
            HandleMessage(message, context => context.DisposeRequest);
        }

        public void Visit(NotifyOnNextRequestMessage message)
        {
            HandleMessage(message, context => context.NotifyOnNext);
        }

        public void Visit(NotifyOnErrorRequestMessage message)
        {
            HandleMessage(message, context => context.NotifyOnError);
        }

        public void Visit(NotifyOnCompletedRequestMessage message)
        {
            HandleMessage(message, context => context.NotifyOnCompleted);
        }

        public void Visit(DisposeRequestMessage message)
        {
            // The context itself is disposed, and its payload is ignored. The entry is removed from
            // the dictionary, so later messages with this id are logged and dropped.
            HandleMessage(
                          message,
                          context => _ =>
                                     {
                                         // TryRemove runs before Dispose, so the entry is already
                                         // gone even if disposing the context throws.
                                         _createdContexts.TryRemove(message.Id, out var removedContext);
                                         context.Dispose();
                                     });
        }

        public void Visit(LogRequestMessage message)
        {
            // Any other level logs nothing.
            switch (message.Level)
            {
                case LogLevel.Info:
                    if (Log.IsInfoEnabled)
                    {
                        // Info and warning levels pass the message object itself to the logger,
                        // while the error level formats the payload and the stack trace on
                        // separate lines.
                        Log.Info(message);
                    }

                    break;
                case LogLevel.Warning:
                    if (Log.IsWarnEnabled)
                    {
                        Log.Warn(message);
                    }

                    break;
                case LogLevel.Error:
                    if (Log.IsErrorEnabled)
                    {
                        Log.ErrorFormat("{0}\n{1}", message.Payload, message.StackTrace);
                    }

                    break;
            }
        }

        private void AddContext(string id)
        {
            if (!_synapseInitialized)
            {
                // A configure request before init throws here, so no context is created.
                throw new InvalidOperationException("Synapse JS is not initialized yet");
            }

            Log.Info("Creating Synapse JS context");

            // Each context is built with the outbox transport this processor was given.
            var synapseJsContext = _factory.Create(_outbox);

            // TryAdd fails when the id is already registered. The new context is then only logged,
            // and the existing entry stays.
            if (!_createdContexts.TryAdd(id, synapseJsContext))
            {
                Log.Error($"Failed to add Synapse JS Context '{id}'");
            }
            else
            {
                Log.Info($"Created Synapse JS context {id}");
            }
        }

        /// <summary>
        /// actionGetter picks a context method as an Action&lt;string&gt;, for example context
        /// =&gt; context.Invoke, which is then called with the message payload. Unknown ids, and
        /// ids mapped to null, are logged and the message is dropped without throwing.
        /// </summary>
        private void HandleMessage(IRequestMessage message, Func<ISynapseJsContext, Action<string>> actionGetter)
        {
            var contextId = message.Id;
            var exists = _createdContexts.TryGetValue(contextId, out var context);
            if (exists && context != null)
            {
                actionGetter(context).Invoke(message.Payload);
            }
            else
            {
                Log.Error($"Context {contextId} is not found. Ignoring message {message}.");
            }
        }
    }
}
