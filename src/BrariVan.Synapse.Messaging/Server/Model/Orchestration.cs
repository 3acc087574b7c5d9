/*
 * Wires the server hosts, the handshake pipeline, the protocol processor pipelines and the request
 * handler together, and routes traffic per connection. A new client connection becomes a messaging
 * connection and starts a handshake. A successful handshake records in _context the processor
 * pipeline whose version the client asked for. Multi-machine connections skip the handshake and
 * are bound directly to the multi-machine pipeline. Requests from every pipeline are processed on
 * the given scheduler, and each response is sent back through the pipeline bound to its target
 * connection. The constructor makes all the subscriptions, and Start then opens both hosts.
 */
namespace BrariVan.Synapse.Messaging.Server.Model
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reactive;
  using System.Threading.Tasks;

  using BrariVan.Synapse.Model.References;
  using BrariVan.Synapse.Serialization;
  using BrariVan.Synapse.Transport;

  using global::Common.Logging;
  using Connection;
  using Exception;
  using Protocol.Invariant.Handshake;
  using MultiMachine;
  using Utility;
  using Model.Request;

  internal sealed class Orchestration : DisposableObject, IOrchestration, IModelResponseHandler
  {
    public Orchestration(IServerHost serverHost,
                         IMultiMachineServerHost multiMachineServiceHost,
                         IConnectionManager connectionManager,
                         IRequestModel requestModel,
                         IModelRequestHandler requestHandler,
                         IHandshakePipeline handshakePipeline,
                         Protocol.IProcessorPipeline[] pipelines,
                         Protocol.IMultiMachineProcessorPipeline multiMachinePipeline,
                         TaskScheduler scheduler)
    {
      // Keyed by protocol version for handshake lookup. Two pipelines with the same version make
      // ToDictionary throw, so construction fails.
      _protocolHeads = pipelines.ToDictionary(pipeline => pipeline.Version, pipeline => pipeline);

      _serverHost = serverHost;
      _multiMachineServiceHost = multiMachineServiceHost;

      _connectionManager = connectionManager;
      Anchors.Add(_connectionManager.SubscribeConnectionDrop(Observer.Create<IMessagingConnection>(OnConnectionDrop)));

      _requestHandler = requestHandler;

      _handshakePipeline = handshakePipeline;
      _multiMachinePipeline = multiMachinePipeline;

      // Responses produced by the request model go through the same routing in Handle as responses
      // to locally processed requests.
      Anchors.Add(requestModel.SubscribeResponseHandler(Observer.Create<Response>(Handle)));

      Anchors.Add(_handshakePipeline.Subscribe(OnHandshakeRequest));

      foreach (var processor in pipelines)
        Anchors.Add(processor.Subscribe(OnRequest));

      Anchors.Add(_multiMachinePipeline.Subscribe(OnRequest));

      // Requests are processed on tasks from this factory, which uses the scheduler passed in.
      _taskFactory = new TaskFactory(scheduler);

      Anchors.Add(_connectionManager);
      Anchors.Add(_handshakePipeline);
      Anchors.Add(_serverHost);
    }

    public void Start()
    {
      // The handler is set before Open, so connections accepted as soon as the host opens already
      // have a handler.
      _serverHost.SetClientConnectionHandler(ClientConnectionHandler);
      _serverHost.Open();

      _multiMachineServiceHost.SetClientConnectionHandler(MultiMachineConnectionHandler);
      _multiMachineServiceHost.Open();
    }

    public void Handle(Response response)
    {
      try
      {
        Protocol.IBasicProcessorPipeline pipeline;
        // A connection has an entry only after a successful handshake or multi-machine setup, and
        // only until it is dropped. A response for any other connection is logged and discarded.
        if (_context.TryGetValue(response.Target, out pipeline))
          pipeline.Handle(response);
        else
          Logger.ErrorFormat(
            "Failed to send response of type {0}, id={1} to connection {2}. Associated pipeline is not found.",
            response.Model.GetType(),
            response.Model.Id,
            response.Target);
      }
      catch (Exception e)
      {
        // Failures are logged, not rethrown, so a failed send inside Process does not trigger a
        // second fault response.
        Logger.ErrorFormat(
          "Failed to send response of type {0}, id={1} to connection {2}",
          e,
          response.Model.GetType(),
          response.Model.Id,
          response.Target);
      }
    }

    private void OnHandshakeRequest(HandshakeRequest request)
    {
      try
      {
        var connection = request.Connection;

        Protocol.IProcessorPipeline pipeline;
        // An unsupported version leaves resolved false: no context entry is made, and the client
        // still receives a rejecting response.
        var resolved = ResolveProtocolPipeline(request.Version, out pipeline);

        if (resolved)
        {
          // A second handshake on an already bound connection throws. The catch then sends a
          // rejection, but the first binding stays in place.
          if (!_context.TryAdd(connection, pipeline))
            throw new ServerModelException(string.Format("Cannot create context for the same connection {0} twice", connection));

          // The serialization requested in the handshake becomes the client settings for the
          // pipeline.
          Protocol.IClientSettings settings = new Protocol.ClientSettings(request.Serialization);
          // The pipeline is started before the handshake response is sent.
          pipeline.Start(connection, settings);
        }

        var response = new HandshakeResponse(resolved, connection, request);
        _handshakePipeline.Handle(response);
      }
      catch (Exception e)
      {
        Logger.ErrorFormat("Failed to handle handshake request for {0}", e, request.Connection);
        // Every handshake request therefore gets a response, and any failure becomes a rejection.
        var response = new HandshakeResponse(false, request.Connection, request);
        _handshakePipeline.Handle(response);
      }
    }

    private bool ResolveProtocolPipeline(int version, out Protocol.IProcessorPipeline processor)
    {
      return _protocolHeads.TryGetValue(version, out processor);
    }

    private void OnRequest(Model.Request.Request request)
    {
      _taskFactory.StartNew(() => Process(request));
    }

    private async void Process(Model.Request.Request request)
    {
      try
      {
        // A null response means there is nothing to send back.
        Response response = await _requestHandler.Handle(request);
        if (response != null)
          Handle(response);
      }
      catch (Exception e)
      {
        Logger.Error(e);
        // The fault carries the request's model id and goes back to the request's source
        // connection through the normal response routing.
        var faultMessage = new FaultMessage(request.Model.Id, e.Message, e.StackTrace);
        var faultResponse = new Response(request.Source, faultMessage);
        Handle(faultResponse);
      }
    }

    private void ClientConnectionHandler(IConnection connection)
    {
      try
      {
        Logger.InfoFormat("Creating messaging connection for {0}", connection);
        var messagingConnection = _connectionManager.Create(connection);

        Logger.InfoFormat("Starting handshake for {0}", messagingConnection);
        _handshakePipeline.Start(messagingConnection);
      }
      catch (Exception e)
      {
        Logger.ErrorFormat("Failed to handle new connection {0}", e, connection);
      }
    }

    private void MultiMachineConnectionHandler(IConnection connection, 
                                               IApplicationInstanceReference instance)
    {
      try
      {
        var messagingConnection = _connectionManager.Create(connection);
        // The binding is made before Connect and StartMessageProcessing, so responses and drops
        // for this connection can already find its pipeline.
        if (!_context.TryAdd(messagingConnection, _multiMachinePipeline))
          throw new ServerModelException(string.Format("Cannot create context for the same connection {0} twice", connection));

        messagingConnection.Connect();

        // Multi-machine connections always use generic binary serialization.
        var settings = new Protocol.ClientSettings(SerializationInfo.GenericBinary);
        _multiMachinePipeline.Start(messagingConnection, settings, instance);
        // Messages are processed only after the pipeline has been started with the instance
        // reference.
        messagingConnection.StartMessageProcessing();
      }
      catch (Exception e)
      {
        Logger.ErrorFormat("Failed to handle new connection multi-machine {0}", e, connection);
      }
    }

    private void OnConnectionDrop(IMessagingConnection connection)
    {
      Protocol.IBasicProcessorPipeline pipeline;

      // TryRemove handles each binding's drop exactly once. A repeated drop, or a drop for a
      // connection that was never bound, only logs a warning. The request handler is dropped
      // before the pipeline.
      if (_context.TryRemove(connection, out pipeline))
      {
        _requestHandler.Drop(connection);
        pipeline.Drop(connection);
      }
      else
      {
        Logger.WarnFormat("Cannot find connection {0} to process drop event.", connection);
      }
    }

    private static readonly ILog Logger = LogManager.GetLogger<Orchestration>();

    private readonly IServerHost _serverHost;
    private readonly IMultiMachineServerHost _multiMachineServiceHost;

    private readonly IConnectionManager _connectionManager;
    private readonly IModelRequestHandler _requestHandler;

    private readonly IHandshakePipeline _handshakePipeline;
    private readonly Protocol.IMultiMachineProcessorPipeline _multiMachinePipeline;

    private readonly Dictionary<int, Protocol.IProcessorPipeline> _protocolHeads;

    /// <summary>
    /// Bindings from connection to pipeline. This map is touched by handshake and connection
    /// callbacks, by drop events and by requests running on scheduled tasks.
    /// </summary>
    private readonly ConcurrentDictionary<IMessagingConnection, Protocol.IBasicProcessorPipeline> _context =
      new ConcurrentDictionary<IMessagingConnection, Protocol.IBasicProcessorPipeline>();

    private readonly TaskFactory _taskFactory;
  }
}
