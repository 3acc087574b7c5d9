// The Plexus service descriptors of the toolbar services that ToolbarClient binds and 093's ToolbarPlexusApi implements
// (secondary login, web app authentication, utilities, debugging, analytics, Citrix): id, methods and
// per-method Impl/Proxy interfaces in the form of 079's AppLaunchService.cs, each method as ToolbarClient's binder binds it.
// Their messages are in ToolbarServicesMessages.cs.
using System.Threading.Tasks;
using Plexus.Channels;
using Plexus.Interop;

namespace Generated.BrariVan
{
    /// <summary>
    /// Four unary methods: one lists secondary logins, two change them and return Empty, and one,
    /// LaunchAppAs, returns a LaunchAppAsResponse.
    /// </summary>
    public static class SecondaryLoginService
    {
        /// <summary>
        /// Service id shared by all four method descriptors; the alias constructor keeps it as the
        /// first argument and adds the alias after it.
        /// </summary>
        public const string Id = "brarivan.SecondaryLoginService";
        /// <summary>
        /// Each method id is a string constant that both Descriptor constructors use, so the two
        /// always name the same method.
        /// </summary>
        public const string GetSecondaryLoginsMethodId = "GetSecondaryLogins";
        public const string EditSecondaryLoginMethodId = "EditSecondaryLogin";
        public const string DeleteSecondaryLoginMethodId = "DeleteSecondaryLogin";
        public const string LaunchAppAsMethodId = "LaunchAppAs";
        /// <summary>
        /// Holds one typed descriptor per method; the request and response types fixed here must
        /// match those in the Impl and Proxy interfaces below.
        /// </summary>
        public sealed class Descriptor
        {
            /// <summary>
            /// Takes Empty, so this call needs no input from the caller.
            /// </summary>
            public UnaryMethod<Google.Protobuf.WellKnownTypes.Empty, GetSecondaryLoginsResponse> GetSecondaryLoginsMethod { get; private set; }
            /// <summary>
            /// Returns Empty, so the caller learns only that the edit call completed.
            /// </summary>
            public UnaryMethod<EditSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty> EditSecondaryLoginMethod { get; private set; }
            public UnaryMethod<DeleteSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty> DeleteSecondaryLoginMethod { get; private set; }
            public UnaryMethod<LaunchAppAsRequest, LaunchAppAsResponse> LaunchAppAsMethod { get; private set; }
            /// <summary>
            /// All four properties are assigned here; a method added to the class must also be set
            /// here and in the alias constructor, or it stays null.
            /// </summary>
            public Descriptor()
            {
                GetSecondaryLoginsMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, GetSecondaryLoginsResponse>(Id, GetSecondaryLoginsMethodId);
                EditSecondaryLoginMethod = Method.Unary<EditSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, EditSecondaryLoginMethodId);
                DeleteSecondaryLoginMethod = Method.Unary<DeleteSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, DeleteSecondaryLoginMethodId);
                LaunchAppAsMethod = Method.Unary<LaunchAppAsRequest, LaunchAppAsResponse>(Id, LaunchAppAsMethodId);
            }
            /// <summary>
            /// Example: Descriptor("b") builds LaunchAppAsMethod from Method.Unary(Id, "b",
            /// "LaunchAppAs"), where Id is "brarivan.SecondaryLoginService".
            /// </summary>
            public Descriptor(string alias)
            {
                GetSecondaryLoginsMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, GetSecondaryLoginsResponse>(Id, alias, GetSecondaryLoginsMethodId);
                EditSecondaryLoginMethod = Method.Unary<EditSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, EditSecondaryLoginMethodId);
                DeleteSecondaryLoginMethod = Method.Unary<DeleteSecondaryLoginRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, DeleteSecondaryLoginMethodId);
                LaunchAppAsMethod = Method.Unary<LaunchAppAsRequest, LaunchAppAsResponse>(Id, alias, LaunchAppAsMethodId);
            }
        }
        /// <summary>
        /// On the implementing side, the method receives the request and a MethodCallContext and
        /// returns its response as a Task.
        /// </summary>
        public interface IGetSecondaryLoginsImpl
        {
            Task<GetSecondaryLoginsResponse> GetSecondaryLogins(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context);
        }
        /// <summary>
        /// On the calling side, the method takes only the request and returns an IUnaryMethodCall;
        /// the MethodCallContext exists only on the implementing side.
        /// </summary>
        public interface IGetSecondaryLoginsProxy
        {
            IUnaryMethodCall<GetSecondaryLoginsResponse> GetSecondaryLogins(Google.Protobuf.WellKnownTypes.Empty request);
        }
        public interface IEditSecondaryLoginImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> EditSecondaryLogin(EditSecondaryLoginRequest request, MethodCallContext context);
        }
        public interface IEditSecondaryLoginProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> EditSecondaryLogin(EditSecondaryLoginRequest request);
        }
        public interface IDeleteSecondaryLoginImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> DeleteSecondaryLogin(DeleteSecondaryLoginRequest request, MethodCallContext context);
        }
        public interface IDeleteSecondaryLoginProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> DeleteSecondaryLogin(DeleteSecondaryLoginRequest request);
        }
        /// <summary>
        /// The only method of this service with both its own request type and its own response
        /// type.
        /// </summary>
        public interface ILaunchAppAsImpl
        {
            Task<LaunchAppAsResponse> LaunchAppAs(LaunchAppAsRequest request, MethodCallContext context);
        }
        public interface ILaunchAppAsProxy
        {
            IUnaryMethodCall<LaunchAppAsResponse> LaunchAppAs(LaunchAppAsRequest request);
        }
        /// <summary>
        /// Returns a new instance on every call; DefaultDescriptor is the one kept and shared.
        /// </summary>
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        /// <summary>
        /// Created once, when the class is first used, and shared; Id and the method ids are
        /// constants, so they are already set when it runs.
        /// </summary>
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    /// <summary>
    /// A single unary method that maps a GetAuthenticatedUriRequest to a
    /// GetAuthenticatedUriResponse.
    /// </summary>
    public static class WebAppAuthenticationService
    {
        public const string Id = "brarivan.WebAppAuthenticationService";
        public const string GetAuthenticatedUriMethodId = "GetAuthenticatedUri";
        /// <summary>
        /// With only one method, each constructor makes exactly one Method.Unary call.
        /// </summary>
        public sealed class Descriptor
        {
            public UnaryMethod<GetAuthenticatedUriRequest, GetAuthenticatedUriResponse> GetAuthenticatedUriMethod { get; private set; }
            public Descriptor()
            {
                GetAuthenticatedUriMethod = Method.Unary<GetAuthenticatedUriRequest, GetAuthenticatedUriResponse>(Id, GetAuthenticatedUriMethodId);
            }
            /// <summary>
            /// The alias variant; every other service here takes the alias in the same position.
            /// </summary>
            public Descriptor(string alias)
            {
                GetAuthenticatedUriMethod = Method.Unary<GetAuthenticatedUriRequest, GetAuthenticatedUriResponse>(Id, alias, GetAuthenticatedUriMethodId);
            }
        }
        public interface IGetAuthenticatedUriImpl
        {
            Task<GetAuthenticatedUriResponse> GetAuthenticatedUri(GetAuthenticatedUriRequest request, MethodCallContext context);
        }
        public interface IGetAuthenticatedUriProxy
        {
            IUnaryMethodCall<GetAuthenticatedUriResponse> GetAuthenticatedUri(GetAuthenticatedUriRequest request);
        }
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        /// <summary>
        /// The same kind of one-time shared descriptor as the other services, built without an
        /// alias.
        /// </summary>
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    /// <summary>
    /// One unary method, MaskEmail, with its own request and response messages.
    /// </summary>
    public static class UtilitiesService
    {
        public const string Id = "brarivan.UtilitiesService";
        /// <summary>
        /// The method's wire name; the descriptor carries this string, not the C# method name.
        /// </summary>
        public const string MaskEmailMethodId = "MaskEmail";
        public sealed class Descriptor
        {
            public UnaryMethod<MaskEmailRequest, MaskEmailResponse> MaskEmailMethod { get; private set; }
            public Descriptor()
            {
                MaskEmailMethod = Method.Unary<MaskEmailRequest, MaskEmailResponse>(Id, MaskEmailMethodId);
            }
            public Descriptor(string alias)
            {
                MaskEmailMethod = Method.Unary<MaskEmailRequest, MaskEmailResponse>(Id, alias, MaskEmailMethodId);
            }
        }
        /// <summary>
        /// A class implementing this interface answers each MaskEmailRequest with a Task of
        /// MaskEmailResponse.
        /// </summary>
        public interface IMaskEmailImpl
        {
            Task<MaskEmailResponse> MaskEmail(MaskEmailRequest request, MethodCallContext context);
        }
        /// <summary>
        /// The calling side gets a call object through which the MaskEmailResponse is obtained.
        /// </summary>
        public interface IMaskEmailProxy
        {
            IUnaryMethodCall<MaskEmailResponse> MaskEmail(MaskEmailRequest request);
        }
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    /// <summary>
    /// Mixes call kinds: one server-streaming method and two unary ones, of which BreakConnection
    /// carries no data in either direction.
    /// </summary>
    public static class DebuggingService
    {
        public const string Id = "brarivan.DebuggingService";
        public const string GetTimeStreamMethodId = "GetTimeStream";
        public const string BreakConnectionMethodId = "BreakConnection";
        public const string SyncAppsMethodId = "SyncApps";
        public sealed class Descriptor
        {
            /// <summary>
            /// ServerStreaming rather than Unary: one TimeStreamRequest yields a sequence of
            /// TimeStreamResponse items.
            /// </summary>
            public ServerStreamingMethod<TimeStreamRequest, TimeStreamResponse> GetTimeStreamMethod { get; private set; }
            public UnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty> BreakConnectionMethod { get; private set; }
            public UnaryMethod<SyncAppsRequest, Google.Protobuf.WellKnownTypes.Empty> SyncAppsMethod { get; private set; }
            public Descriptor()
            {
                // Method.ServerStreaming takes its arguments in the same order as Method.Unary, so
                // only the factory name and the property type mark the kind of method.
                GetTimeStreamMethod = Method.ServerStreaming<TimeStreamRequest, TimeStreamResponse>(Id, GetTimeStreamMethodId);
                BreakConnectionMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>(Id, BreakConnectionMethodId);
                SyncAppsMethod = Method.Unary<SyncAppsRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, SyncAppsMethodId);
            }
            /// <summary>
            /// All three methods get the same alias.
            /// </summary>
            public Descriptor(string alias)
            {
                GetTimeStreamMethod = Method.ServerStreaming<TimeStreamRequest, TimeStreamResponse>(Id, alias, GetTimeStreamMethodId);
                BreakConnectionMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, BreakConnectionMethodId);
                SyncAppsMethod = Method.Unary<SyncAppsRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, SyncAppsMethodId);
            }
        }
        public interface IGetTimeStreamImpl
        {
            /// <summary>
            /// Instead of returning a TimeStreamResponse, the implementation writes any number of
            /// them to responseStream, and its Task has no result.
            /// </summary>
            Task GetTimeStream(TimeStreamRequest request, IWritableChannel<TimeStreamResponse> responseStream, MethodCallContext context);
        }
        public interface IGetTimeStreamProxy
        {
            /// <summary>
            /// The caller reads TimeStreamResponse items from the returned
            /// IServerStreamingMethodCall.
            /// </summary>
            IServerStreamingMethodCall<TimeStreamResponse> GetTimeStream(TimeStreamRequest request);
        }
        public interface IBreakConnectionImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> BreakConnection(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context);
        }
        public interface IBreakConnectionProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> BreakConnection(Google.Protobuf.WellKnownTypes.Empty request);
        }
        public interface ISyncAppsImpl
        {
            /// <summary>
            /// Takes a SyncAppsRequest and returns Empty, so the response carries no outcome beyond
            /// completion.
            /// </summary>
            Task<Google.Protobuf.WellKnownTypes.Empty> SyncApps(SyncAppsRequest request, MethodCallContext context);
        }
        public interface ISyncAppsProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> SyncApps(SyncAppsRequest request);
        }
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    /// <summary>
    /// Two unary reporting methods; both return Empty, so a report yields nothing back beyond
    /// completion.
    /// </summary>
    public static class AnalyticService
    {
        public const string Id = "brarivan.AnalyticService";
        /// <summary>
        /// The method ids differ from the request type names (ReportCustomEvents takes
        /// CustomAnalyticsEvents), because the wire name is this constant and not the message type.
        /// </summary>
        public const string ReportCustomEventsMethodId = "ReportCustomEvents";
        public const string ReportFeatureUsageEventMethodId = "ReportFeatureUsageEvent";
        public sealed class Descriptor
        {
            public UnaryMethod<CustomAnalyticsEvents, Google.Protobuf.WellKnownTypes.Empty> ReportCustomEventsMethod { get; private set; }
            public UnaryMethod<FeatureUsageEvent, Google.Protobuf.WellKnownTypes.Empty> ReportFeatureUsageEventMethod { get; private set; }
            public Descriptor()
            {
                ReportCustomEventsMethod = Method.Unary<CustomAnalyticsEvents, Google.Protobuf.WellKnownTypes.Empty>(Id, ReportCustomEventsMethodId);
                ReportFeatureUsageEventMethod = Method.Unary<FeatureUsageEvent, Google.Protobuf.WellKnownTypes.Empty>(Id, ReportFeatureUsageEventMethodId);
            }
            public Descriptor(string alias)
            {
                ReportCustomEventsMethod = Method.Unary<CustomAnalyticsEvents, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, ReportCustomEventsMethodId);
                ReportFeatureUsageEventMethod = Method.Unary<FeatureUsageEvent, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, ReportFeatureUsageEventMethodId);
            }
        }
        public interface IReportCustomEventsImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> ReportCustomEvents(CustomAnalyticsEvents request, MethodCallContext context);
        }
        public interface IReportCustomEventsProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> ReportCustomEvents(CustomAnalyticsEvents request);
        }
        /// <summary>
        /// Implementing side of ReportFeatureUsageEvent, which takes one FeatureUsageEvent per
        /// call.
        /// </summary>
        public interface IReportFeatureUsageEventImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> ReportFeatureUsageEvent(FeatureUsageEvent request, MethodCallContext context);
        }
        public interface IReportFeatureUsageEventProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> ReportFeatureUsageEvent(FeatureUsageEvent request);
        }
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    /// <summary>
    /// Three methods that return BoolValue for an Empty request: IsConnected answers once, while
    /// IsConnectedStream keeps sending values.
    /// </summary>
    public static class CitrixService
    {
        public const string Id = "brarivan.CitrixService";
        public const string IsCitrixSessionMethodId = "IsCitrixSession";
        public const string IsConnectedMethodId = "IsConnected";
        public const string IsConnectedStreamMethodId = "IsConnectedStream";
        public sealed class Descriptor
        {
            /// <summary>
            /// BoolValue is the protobuf wrapper for a bool, read through its Value property.
            /// </summary>
            public UnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue> IsCitrixSessionMethod { get; private set; }
            public UnaryMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue> IsConnectedMethod { get; private set; }
            /// <summary>
            /// Same request and item types as IsConnectedMethod; only the kind of method differs.
            /// </summary>
            public ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue> IsConnectedStreamMethod { get; private set; }
            public Descriptor()
            {
                IsCitrixSessionMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue>(Id, IsCitrixSessionMethodId);
                IsConnectedMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue>(Id, IsConnectedMethodId);
                IsConnectedStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue>(Id, IsConnectedStreamMethodId);
            }
            public Descriptor(string alias)
            {
                IsCitrixSessionMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue>(Id, alias, IsCitrixSessionMethodId);
                IsConnectedMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue>(Id, alias, IsConnectedMethodId);
                IsConnectedStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, Google.Protobuf.WellKnownTypes.BoolValue>(Id, alias, IsConnectedStreamMethodId);
            }
        }
        public interface IIsCitrixSessionImpl
        {
            Task<Google.Protobuf.WellKnownTypes.BoolValue> IsCitrixSession(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context);
        }
        public interface IIsCitrixSessionProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.BoolValue> IsCitrixSession(Google.Protobuf.WellKnownTypes.Empty request);
        }
        public interface IIsConnectedImpl
        {
            Task<Google.Protobuf.WellKnownTypes.BoolValue> IsConnected(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context);
        }
        public interface IIsConnectedProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.BoolValue> IsConnected(Google.Protobuf.WellKnownTypes.Empty request);
        }
        public interface IIsConnectedStreamImpl
        {
            /// <summary>
            /// The implementation writes BoolValue items to responseStream, and its Task carries no
            /// value.
            /// </summary>
            Task IsConnectedStream(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<Google.Protobuf.WellKnownTypes.BoolValue> responseStream, MethodCallContext context);
        }
        public interface IIsConnectedStreamProxy
        {
            /// <summary>
            /// Gives a stream of BoolValue items, whereas IIsConnectedProxy gives a single one.
            /// </summary>
            IServerStreamingMethodCall<Google.Protobuf.WellKnownTypes.BoolValue> IsConnectedStream(Google.Protobuf.WellKnownTypes.Empty request);
        }
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        /// <summary>
        /// The last shared default descriptor; code that needs an aliased one calls
        /// CreateDescriptor(alias), which builds a new instance on every call.
        /// </summary>
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
}
