/*
 * Carries each connection through two phases, authentication and then main processing. A
 * concurrent map records which processor owns each connection at the moment. Start places a
 * connection under the authentication processor; when that processor reports it is done, the entry
 * is swapped to the main processor, which is then started. Drops and responses go to whichever
 * processor the map holds, and a separate authenticated signal marks the connection in the
 * connectivity model. Every entry point and callback runs inside AccureDisposableLock.
 */
using System;
using System.Collections.Concurrent;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Utility;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal class ProcessorPipeline : DisposableObject, IProcessorPipeline
    {
        private static readonly ILog Logger = LogManager.GetLogger<ProcessorPipeline>();
        private readonly IConnectivityModel _connectivityModel;
        private readonly IAuthenticationProcessor _authenticationProcessor;
        private readonly IMainProcessor _mainProcessor;
        private readonly Subject<Request> _requestObservable;
        /// <summary>
        /// One entry per started connection, whose value is its current processor; the entry is
        /// added by Start, swapped in OnReadyToSwitch and removed by Drop.
        /// </summary>
        private readonly ConcurrentDictionary<IMessagingConnection, IProtocolProcessor> _context;

        public int Version => 1;

        /// <summary>
        /// Requests from both processors come out of this pipeline. A connection the
        /// authentication processor is done with moves on to the main processor; the pipeline
        /// owns the authentication processor.
        /// </summary>
        public ProcessorPipeline(IConnectivityModel connectivityModel, IAuthenticationProcessor authenticationProcessor, IMainProcessor mainProcessor)
        {
            _connectivityModel = connectivityModel;
            _authenticationProcessor = authenticationProcessor;
            _mainProcessor = mainProcessor;
            _requestObservable = new Subject<Request>();
            _context = new ConcurrentDictionary<IMessagingConnection, IProtocolProcessor>();

            Anchors.Add(_authenticationProcessor);
            Anchors.Add(_requestObservable);
            Anchors.Add(_authenticationProcessor.Subscribe(OnRequest));
            Anchors.Add(_mainProcessor.Subscribe(OnRequest));
            // Authenticated and done-processing are separate signals. The first only updates the
            // connectivity model; the second moves the connection to the main processor.
            Anchors.Add(_authenticationProcessor.SubscribeAuthenticated(Observer.Create<IMessagingConnection>(OnAuthenticated)));
            Anchors.Add(_authenticationProcessor.SubscribeDoneProcessing(Observer.Create<IMessagingConnection>(OnReadyToSwitch)));
        }

        public void Start(IMessagingConnection connection, IClientSettings settings)
        {
            using(AccureDisposableLock())
            {
                Logger.DebugFormat("Pipeline v1 started for {0} (settings {1})", connection, settings);
                // TryAdd fails for a connection already in the map, in either phase, so a second
                // Start throws before anything is registered.
                if(!_context.TryAdd(connection, _authenticationProcessor))
                {
                    throw new ServerModelException($"Cannot process the same connection {connection} twice");
                }

                // authentication phase (the thing is that the connection is configured for the messages (cmds) transitioning
                _authenticationProcessor.RegisterConnection(connection, settings);
                // Registration comes first, so the authentication processor already knows the
                // connection and its settings when it becomes the connection's data handler.
                connection.SwitchDataHandler(_authenticationProcessor);
            }
        }

        public void Drop(IMessagingConnection connection)
        {
            using(AccureDisposableLock())
            {
                // The connection is removed and its drop goes to whichever processor owned it,
                // authentication or main; an unknown connection throws.
                if(_context.TryRemove(connection, out var processor))
                {
                    processor.Drop(connection);
                    return;
                }

                throw new ServerModelException($"Cannot handle connection {connection} drop event, context is not found.");
            }
        }

        public void Handle(Response response)
        {
            using(AccureDisposableLock())
            {
                var client = response.Target; // client actually
                // The response goes to whichever processor owns the connection now, so a response
                // arriving during authentication reaches the authentication processor.
                if(_context.TryGetValue(client, out var processor))
                {
                    processor.Handle(client, response.Model);
                    return;
                }

                throw new ServerModelException($"Cannot handle response {response.Model.Id}. Target connection {response.Target} context is not found.");
            }
        }

        #region Observable

        public IDisposable Subscribe(IObserver<Request> observer)
        {
            using(AccureDisposableLock()) 
            {
                return _requestObservable.Subscribe(observer);
            }
        }

        private void OnReadyToSwitch(IMessagingConnection connection)
        {
            using(AccureDisposableLock())
            {
                // The swap succeeds only while the value is still the authentication processor,
                // and the main processor starts only after it has succeeded. If the connection was
                // dropped or already switched, the failure is logged and thrown back to the
                // done-processing callback.
                if(_context.TryUpdate(connection, _mainProcessor, _authenticationProcessor))
                {
                    _mainProcessor.Start(connection);
                    return;
                }

                var exception = new ServerModelException($"Cannot handle authentication. Context update for connection {connection} failed.");
                Logger.Error(exception);
                throw exception;
            }
        }

        private void OnAuthenticated(IMessagingConnection connection)
        {
            using(AccureDisposableLock())
            {
                // Only the connectivity model changes here; ownership in the map stays with the
                // authentication processor until done-processing fires.
                _connectivityModel.SetAuthenticated(connection);
            }
        }

        private void OnRequest(Request request)
        {
            using(AccureDisposableLock())
            {
                _requestObservable.OnNext(request);
            }
        }

        #endregion  
    }
}
