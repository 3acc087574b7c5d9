/*
 * Exposes the invocation, streaming, discovery and authentication models, and uses the
 * connectivity and request models for connection lookup, fault handling and connection drops.
 * ResolveConnection, HandleFaultedAsync and Drop each run under the disposable lock. The model
 * also subscribes to metadata updates. Each new dictionary asks the connectivity model which
 * connections it invalidates, and their underlying connections are disposed.
 */
namespace BrariVan.Synapse.Messaging.Server.Model
{
  using System;
  using System.Threading.Tasks;
  using BrariVan.Synapse.Model.Aggregation;
  using BrariVan.Synapse.Serialization;
  using global::Common.Logging;
  using Connection;
  using BrariVan.Synapse.Environment.Metadata;
  using PointToPoint;
  using Discovery;
  using Streaming;
  using Utility;

  using Request;

  internal sealed class ServerModel : DisposableObject, IServerModel
  {
    public ServerModel(IAuthenticationModel authenticationModel,
                       IInvocationModel invocationModel,
                       IStreamingModel streamingModel,
                       IDiscoveryModel discoveryModel,
                       IConnectivityModel connectivityModel,
                       IRequestModel requestModel,
                       IMetadataModel metadataModel)
    {
      InvocationModel = invocationModel;
      StreamingModel = streamingModel;
      DiscoveryModel = discoveryModel;
      AuthenticationModel = authenticationModel;

      _connectivityModel = connectivityModel;
      Anchors.Add(_connectivityModel);

      _requestModel = requestModel;
      Anchors.Add(_requestModel);

      // OnMetadataUpdate runs on whatever thread the metadata model notifies from, and it does not
      // take this model's lock.
      var disposable = metadataModel.Subscribe(OnMetadataUpdate);
      Anchors.Add(disposable);

      Logger.Debug("ServerModel created.");
      Anchors.Add(metadataModel);
    }

    public IStreamingModel StreamingModel { get; private set; }
    public IInvocationModel InvocationModel { get; private set; }
    public IDiscoveryModel DiscoveryModel { get; private set; }
    public IAuthenticationModel AuthenticationModel { get; private set; }

    public IApplicationConnection ResolveConnection(IMessagingConnection connection)
    {
      using (AccureDisposableLock())
        return _connectivityModel.Resolve(connection);
    }

    public Task<Response> HandleFaultedAsync(IFaultMessage message, IApplicationConnection source)
    {
      // The task is returned without being awaited, so the lock covers only starting the fault
      // handling, not its completion.
      using(AccureDisposableLock())
        return _requestModel.HandleFaulted(message, source);
    }

    public void Drop(IMessagingConnection connection)
    {
      using (AccureDisposableLock())
      {
        Logger.InfoFormat("Dropping connection {0}", connection);
        var appConnection = _connectivityModel.Resolve(connection);

        // A connection unknown to the connectivity model resolves to null and is ignored.
        // Otherwise it is removed from connectivity before the request model is told of the drop.
        if (appConnection != null)
        {
          _connectivityModel.Remove(appConnection);
          _requestModel.HandleConnectionDrop(appConnection);
        }
      }
    }

    private void OnMetadataUpdate(IMetadataDictionary dictionary)
    {
      // Invalidate returns the connections that the new metadata no longer permits.
      var invalidated = _connectivityModel.Invalidate(dictionary);
      foreach (var invalidConnection in invalidated)
      {
        Logger.WarnFormat("New metadata forced the connection {0} to be dropped.", invalidConnection);
        invalidConnection.Connection.Dispose();
      }
    }

    private static readonly ILog Logger = LogManager.GetLogger<ServerModel>();

    private readonly IConnectivityModel _connectivityModel;
    private readonly IRequestModel _requestModel;
  }
}
