/*
 * Runs version 2 connections, which skip an authentication phase. Start adds the connection to the
 * connectivity model with no machine name, marks it authenticated at once, and hands it straight
 * to the main processor. Requests raised by the main processor are republished through a subject
 * to this pipeline's subscribers. Responses and drops go directly to the main processor. Every
 * public entry point and the request relay run inside AccureDisposableLock.
 */
using System;
using System.Collections.Concurrent;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Messaging.Server.Exception;
using BrariVan.Synapse.Messaging.Server.Utility;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    internal sealed class MultiMachineProcessorPipeline : DisposableObject, IMultiMachineProcessorPipeline
    {
        private static readonly ILog Logger = LogManager.GetLogger<MultiMachineProcessorPipeline>();

        private readonly IConnectivityModel _connectivityModel;
        private readonly IMainProcessor _mainProcessor;
        private readonly Subject<Request> _requestObservable;

        public int Version => 2;

        public MultiMachineProcessorPipeline(IConnectivityModel connectivityModel, IMainProcessor mainProcessor)
        {
            _connectivityModel = connectivityModel;
            _mainProcessor = mainProcessor;
            _requestObservable = new Subject<Request>();

            // The subject and the subscription to the main processor are anchored so the pipeline
            // owns them; the main processor itself is not added.
            Anchors.Add(_requestObservable);
            Anchors.Add(_mainProcessor.Subscribe(OnRequest));
        }

        public void Drop(IMessagingConnection connection)
        {
            using (AccureDisposableLock())
            {
                Logger.DebugFormat("Dropping multi-machine connection {0}", connection);
                _mainProcessor.Drop(connection);
            }
        }

        public void Start(IMessagingConnection connection, IClientSettings settings, IApplicationInstanceReference reference)
        {
            using(AccureDisposableLock())
            {
                Logger.DebugFormat("MultiMachine pipeline started for {0}", connection);

                // These connections carry no machine name, so null is registered for them.
                var machineName = (string)null;
                _connectivityModel.Add(connection, reference, machineName, settings);
                // The connection is marked authenticated right after being added, with no exchange
                // in between, and only then does the main processor start on it.
                _connectivityModel.SetAuthenticated(connection);
                _mainProcessor.Start(connection);
            }
        }

        public void Handle(Response response)
        {
            using(AccureDisposableLock())
            {
                // The response's target is the client connection the reply goes back to.
                var client = response.Target; // client actually
                _mainProcessor.Handle(client, response.Model);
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

        /// <summary>
        /// Relays each request from the main processor to this pipeline's subscribers under the
        /// lock.
        /// </summary>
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
