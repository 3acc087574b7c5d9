#pragma warning disable 1591
#region Designer generated code

namespace Generated.BrariVan.Alerts {
  /// <summary>
  /// Alerts Display Service
  /// </summary>
  public static class AlertsDisplayService
  {
    /// <summary>
    /// The service id and method ids together address each call. Both sides must use identical
    /// strings, or calls will not match.
    /// </summary>
    public const string Id = "brarivan.alerts.AlertsDisplayService";


    public const string GetUnreadAlertsCountStreamMethodId = "GetUnreadAlertsCountStream";

    public const string ShowAllAlertsMethodId = "ShowAllAlerts";
    /// <summary>
    /// Descriptor of AlertsDisplayService
    /// </summary>
    public static Descriptor CreateDescriptor() => new Descriptor();

    /// <summary>
    /// Descriptor of AlertsDisplayService with custom alias
    /// </summary>
    public static Descriptor CreateDescriptor(string alias) => new Descriptor(alias);

    /// <summary>
    /// Default AlertsDisplayService Descriptor defines how to call methods and subscribe to events of AlertsDisplayService (call, subscribe and get return types).
    /// You can create your own instance of the descriptor to change call/sibscribe type for methods/events.
    /// </summary>
    public static readonly Descriptor DefaultDescriptor = CreateDescriptor();

    /// <summary>
    /// Definition of AlertsDisplayService methods and events with call/subscribe types.
    /// Could be created as default descriptor (<see cref="AlertsDisplayService.CreateDescriptor()"/>
    /// or with custom alias <see cref="AlertsDisplayService.CreateDescriptor(string)"/>).
    /// </summary>
    public sealed class Descriptor
    {
      /// <summary>
      /// Definition of method GetUnreadAlertsCountStream
      /// </summary>
      public Plexus.Interop.ServerStreamingMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.Alerts.UnreadAlertsCount> GetUnreadAlertsCountStreamMethod { get; private set; }

      /// <summary>
      /// Definition of method ShowAllAlerts
      /// </summary>
      public Plexus.Interop.UnaryMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::Google.Protobuf.WellKnownTypes.Empty> ShowAllAlertsMethod { get; private set; }


      /// <summary>
      /// Without an alias, calls address the service by its id alone.
      /// </summary>
      public Descriptor()
      {
        GetUnreadAlertsCountStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.Alerts.UnreadAlertsCount>(AlertsDisplayService.Id, AlertsDisplayService.GetUnreadAlertsCountStreamMethodId);
        ShowAllAlertsMethod = Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Google.Protobuf.WellKnownTypes.Empty>(AlertsDisplayService.Id, AlertsDisplayService.ShowAllAlertsMethodId);
      }

      /// <summary>
      /// The alias is passed with the service id, so calls target the service instance registered
      /// under that alias instead of the default one.
      /// </summary>
      public Descriptor(string alias)
      {
        GetUnreadAlertsCountStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.Alerts.UnreadAlertsCount>(AlertsDisplayService.Id, alias, AlertsDisplayService.GetUnreadAlertsCountStreamMethodId);
        ShowAllAlertsMethod = Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Google.Protobuf.WellKnownTypes.Empty>(AlertsDisplayService.Id, alias, AlertsDisplayService.ShowAllAlertsMethodId);
      }

    }

    /// <summary>
    /// Serving side of the unread-count stream. One call may write any number of UnreadAlertsCount
    /// messages before the stream is closed.
    /// </summary>
    public interface IGetUnreadAlertsCountStreamImpl
    {

      /// <summary>
      /// GetUnreadAlertsCountStream impl
      /// </summary>
      /// <param name="request">Parameter named 'request' of AlertsDisplayService.GetUnreadAlertsCountStream</param>
      /// <param name="responseStream">Server streaming response channel, <see cref="Plexus.Channels.IWritableChannel{T}"/></param>
      /// <param name="context">Context of AlertsDisplayService.GetUnreadAlertsCountStream call, <see cref="Plexus.Interop.MethodCallContext"/>. Could be ignored in most cases.</param>
      /// <returns>Asynchronous task. Will be considered as completed successfully on response stream close; completed with exception on call failure</returns>
      System.Threading.Tasks.Task GetUnreadAlertsCountStream(global::Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<global::Generated.BrariVan.Alerts.UnreadAlertsCount> responseStream, Plexus.Interop.MethodCallContext context);
    }

    /// <summary>
    /// The request and reply are both Empty, so this call carries no data and acts only as a
    /// trigger.
    /// </summary>
    public interface IShowAllAlertsImpl
    {

      /// <summary>
      /// ShowAllAlerts impl
      /// </summary>
      /// <param name="request">Parameter named 'request' of AlertsDisplayService.ShowAllAlerts</param>
      /// <param name="context">Context of AlertsDisplayService.ShowAllAlerts call, <see cref="Plexus.Interop.MethodCallContext"/>. Could be ignored in most cases.</param>
      /// <returns>Result of AlertsDisplayService.ShowAllAlerts call, <see cref="global::Google.Protobuf.WellKnownTypes.Empty"/></returns>
      System.Threading.Tasks.Task<global::Google.Protobuf.WellKnownTypes.Empty> ShowAllAlerts(global::Google.Protobuf.WellKnownTypes.Empty request, Plexus.Interop.MethodCallContext context);
    }

    /// <summary>
    /// Calling side. The returned call object yields the stream of counts, not a single value.
    /// </summary>
    public interface IGetUnreadAlertsCountStreamProxy
    {
      /// <summary>
      /// Invoke server streaming method GetUnreadAlertsCountStream
      /// </summary>
      Plexus.Interop.IServerStreamingMethodCall<global::Generated.BrariVan.Alerts.UnreadAlertsCount> GetUnreadAlertsCountStream(global::Google.Protobuf.WellKnownTypes.Empty request);
    }
    /// <summary>
    /// Calling side of ShowAllAlerts. The Empty reply only signals that the call finished.
    /// </summary>
    public interface IShowAllAlertsProxy
    {
      /// <summary>
      /// Invoke unary method ShowAllAlerts
      /// </summary>
      Plexus.Interop.IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> ShowAllAlerts(global::Google.Protobuf.WellKnownTypes.Empty request);
    }
  }
  /// <summary>
  /// Service for showing and managing toast notifications from outside
  /// </summary>
  public static class ToastDisplayService
  {
    /// <summary>
    /// This service is separate from AlertsDisplayService and has its own id, so each service is
    /// addressed and served independently.
    /// </summary>
    public const string Id = "brarivan.alerts.ToastDisplayService";


    public const string ShowToastMethodId = "ShowToast";

    public const string CloseToastMethodId = "CloseToast";
    /// <summary>
    /// Descriptor of ToastDisplayService
    /// </summary>
    public static Descriptor CreateDescriptor() => new Descriptor();

    /// <summary>
    /// Descriptor of ToastDisplayService with custom alias
    /// </summary>
    public static Descriptor CreateDescriptor(string alias) => new Descriptor(alias);

    /// <summary>
    /// Default ToastDisplayService Descriptor defines how to call methods and subscribe to events of ToastDisplayService (call, subscribe and get return types).
    /// You can create your own instance of the descriptor to change call/sibscribe type for methods/events.
    /// </summary>
    public static readonly Descriptor DefaultDescriptor = CreateDescriptor();

    /// <summary>
    /// Definition of ToastDisplayService methods and events with call/subscribe types.
    /// Could be created as default descriptor (<see cref="ToastDisplayService.CreateDescriptor()"/>
    /// or with custom alias <see cref="ToastDisplayService.CreateDescriptor(string)"/>).
    /// </summary>
    public sealed class Descriptor
    {
      /// <summary>
      /// Definition of method ShowToast
      /// </summary>
      public Plexus.Interop.ServerStreamingMethod<global::Generated.BrariVan.Alerts.ToastShowRequest, global::Generated.BrariVan.Alerts.ToastUpdate> ShowToastMethod { get; private set; }

      /// <summary>
      /// Definition of method CloseToast
      /// </summary>
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.Alerts.ToastCloseRequest, global::Google.Protobuf.WellKnownTypes.Empty> CloseToastMethod { get; private set; }


      public Descriptor()
      {
        // ShowToast is server-streaming: one ToastShowRequest opens a stream of ToastUpdate
        // messages for that toast.
        ShowToastMethod = Plexus.Interop.Method.ServerStreaming<global::Generated.BrariVan.Alerts.ToastShowRequest, global::Generated.BrariVan.Alerts.ToastUpdate>(ToastDisplayService.Id, ToastDisplayService.ShowToastMethodId);
        // Closing goes through a separate unary call, not by ending the ShowToast stream from the
        // caller.
        CloseToastMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.Alerts.ToastCloseRequest, global::Google.Protobuf.WellKnownTypes.Empty>(ToastDisplayService.Id, ToastDisplayService.CloseToastMethodId);
      }

      public Descriptor(string alias)
      {
        ShowToastMethod = Plexus.Interop.Method.ServerStreaming<global::Generated.BrariVan.Alerts.ToastShowRequest, global::Generated.BrariVan.Alerts.ToastUpdate>(ToastDisplayService.Id, alias, ToastDisplayService.ShowToastMethodId);
        CloseToastMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.Alerts.ToastCloseRequest, global::Google.Protobuf.WellKnownTypes.Empty>(ToastDisplayService.Id, alias, ToastDisplayService.CloseToastMethodId);
      }

    }

    /// <summary>
    /// Serving side of ShowToast. Each ToastUpdate written should name its toast in ToastId.
    /// Receivers tell "no action reported" apart from an empty action id by UpdateDetailsCase.
    /// </summary>
    public interface IShowToastImpl
    {

      /// <summary>
      /// ShowToast impl
      /// </summary>
      /// <param name="request">Parameter named 'request' of ToastDisplayService.ShowToast</param>
      /// <param name="responseStream">Server streaming response channel, <see cref="Plexus.Channels.IWritableChannel{T}"/></param>
      /// <param name="context">Context of ToastDisplayService.ShowToast call, <see cref="Plexus.Interop.MethodCallContext"/>. Could be ignored in most cases.</param>
      /// <returns>Asynchronous task. Will be considered as completed successfully on response stream close; completed with exception on call failure</returns>
      System.Threading.Tasks.Task ShowToast(global::Generated.BrariVan.Alerts.ToastShowRequest request, Plexus.Channels.IWritableChannel<global::Generated.BrariVan.Alerts.ToastUpdate> responseStream, Plexus.Interop.MethodCallContext context);
    }

    /// <summary>
    /// Serving side of CloseToast. The reply is Empty, so any result the toast reaches is reported
    /// through its ShowToast stream, if at all.
    /// </summary>
    public interface ICloseToastImpl
    {

      /// <summary>
      /// CloseToast impl
      /// </summary>
      /// <param name="request">Parameter named 'request' of ToastDisplayService.CloseToast</param>
      /// <param name="context">Context of ToastDisplayService.CloseToast call, <see cref="Plexus.Interop.MethodCallContext"/>. Could be ignored in most cases.</param>
      /// <returns>Result of ToastDisplayService.CloseToast call, <see cref="global::Google.Protobuf.WellKnownTypes.Empty"/></returns>
      System.Threading.Tasks.Task<global::Google.Protobuf.WellKnownTypes.Empty> CloseToast(global::Generated.BrariVan.Alerts.ToastCloseRequest request, Plexus.Interop.MethodCallContext context);
    }

    /// <summary>
    /// Calling side. Read the returned call's stream to receive outcome and action updates for the
    /// toast that was shown.
    /// </summary>
    public interface IShowToastProxy
    {
      /// <summary>
      /// Invoke server streaming method ShowToast
      /// </summary>
      Plexus.Interop.IServerStreamingMethodCall<global::Generated.BrariVan.Alerts.ToastUpdate> ShowToast(global::Generated.BrariVan.Alerts.ToastShowRequest request);
    }
    /// <summary>
    /// Calling side of CloseToast. Its completion carries no data about the toast's state.
    /// </summary>
    public interface ICloseToastProxy
    {
      /// <summary>
      /// Invoke unary method CloseToast
      /// </summary>
      Plexus.Interop.IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> CloseToast(global::Generated.BrariVan.Alerts.ToastCloseRequest request);
    }
  }
}
#endregion Designer generated code
