// The Plexus service descriptors of the broker's own interop services that ToolbarClient's proxies call (app lifecycle,
// app metadata, context linkage, app registration): id, methods and per-method Impl/Proxy
// interfaces in the form of 079's AppLaunchService.cs, each method as ToolbarClient's proxy calls it. Their messages are
// in InteropServicesMessages.cs.
using System.Threading.Tasks;
using Plexus.Channels;
using Plexus.Interop;

namespace Generated.Interop
{
    public static class AppLifecycleService
    {
        public const string Id = "interop.AppLifecycleService";
        public const string GetLifecycleEventStreamMethodId = "GetLifecycleEventStream";
        public const string GetInvocationEventStreamMethodId = "GetInvocationEventStream";
        public sealed class Descriptor
        {
            public ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, AppLifecycleEvent> GetLifecycleEventStreamMethod { get; private set; }
            public ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, InvocationEvent> GetInvocationEventStreamMethod { get; private set; }
            public Descriptor()
            {
                GetLifecycleEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, AppLifecycleEvent>(Id, GetLifecycleEventStreamMethodId);
                GetInvocationEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, InvocationEvent>(Id, GetInvocationEventStreamMethodId);
            }
            public Descriptor(string alias)
            {
                GetLifecycleEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, AppLifecycleEvent>(Id, alias, GetLifecycleEventStreamMethodId);
                GetInvocationEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, InvocationEvent>(Id, alias, GetInvocationEventStreamMethodId);
            }
        }
        public interface IGetLifecycleEventStreamImpl
        {
            Task GetLifecycleEventStream(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<AppLifecycleEvent> responseStream, MethodCallContext context);
        }
        public interface IGetLifecycleEventStreamProxy
        {
            IServerStreamingMethodCall<AppLifecycleEvent> GetLifecycleEventStream(Google.Protobuf.WellKnownTypes.Empty request);
        }
        public interface IGetInvocationEventStreamImpl
        {
            Task GetInvocationEventStream(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<InvocationEvent> responseStream, MethodCallContext context);
        }
        public interface IGetInvocationEventStreamProxy
        {
            IServerStreamingMethodCall<InvocationEvent> GetInvocationEventStream(Google.Protobuf.WellKnownTypes.Empty request);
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
    public static class AppMetadataService
    {
        public const string Id = "interop.AppMetadataService";
        public const string GetAppMetadataChangedEventStreamMethodId = "GetAppMetadataChangedEventStream";
        public const string GetMetamodelChangedEventStreamMethodId = "GetMetamodelChangedEventStream";
        public sealed class Descriptor
        {
            public ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, AppMetadataChangedEvent> GetAppMetadataChangedEventStreamMethod { get; private set; }
            public ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, MetamodelChangedEvent> GetMetamodelChangedEventStreamMethod { get; private set; }
            public Descriptor()
            {
                GetAppMetadataChangedEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, AppMetadataChangedEvent>(Id, GetAppMetadataChangedEventStreamMethodId);
                GetMetamodelChangedEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, MetamodelChangedEvent>(Id, GetMetamodelChangedEventStreamMethodId);
            }
            public Descriptor(string alias)
            {
                GetAppMetadataChangedEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, AppMetadataChangedEvent>(Id, alias, GetAppMetadataChangedEventStreamMethodId);
                GetMetamodelChangedEventStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, MetamodelChangedEvent>(Id, alias, GetMetamodelChangedEventStreamMethodId);
            }
        }
        public interface IGetAppMetadataChangedEventStreamImpl
        {
            Task GetAppMetadataChangedEventStream(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<AppMetadataChangedEvent> responseStream, MethodCallContext context);
        }
        public interface IGetAppMetadataChangedEventStreamProxy
        {
            IServerStreamingMethodCall<AppMetadataChangedEvent> GetAppMetadataChangedEventStream(Google.Protobuf.WellKnownTypes.Empty request);
        }
        public interface IGetMetamodelChangedEventStreamImpl
        {
            Task GetMetamodelChangedEventStream(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<MetamodelChangedEvent> responseStream, MethodCallContext context);
        }
        public interface IGetMetamodelChangedEventStreamProxy
        {
            IServerStreamingMethodCall<MetamodelChangedEvent> GetMetamodelChangedEventStream(Google.Protobuf.WellKnownTypes.Empty request);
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
    public static class ContextLinkageService
    {
        public const string Id = "interop.ContextLinkageService";
        public const string AppJoinedContextStreamMethodId = "AppJoinedContextStream";
        public const string RestoreContextsLinkageMethodId = "RestoreContextsLinkage";
        public sealed class Descriptor
        {
            public ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, AppJoinedContextEvent> AppJoinedContextStreamMethod { get; private set; }
            public UnaryMethod<RestoreContextsLinkageRequest, RestoreContextsLinkageResponse> RestoreContextsLinkageMethod { get; private set; }
            public Descriptor()
            {
                AppJoinedContextStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, AppJoinedContextEvent>(Id, AppJoinedContextStreamMethodId);
                RestoreContextsLinkageMethod = Method.Unary<RestoreContextsLinkageRequest, RestoreContextsLinkageResponse>(Id, RestoreContextsLinkageMethodId);
            }
            public Descriptor(string alias)
            {
                AppJoinedContextStreamMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, AppJoinedContextEvent>(Id, alias, AppJoinedContextStreamMethodId);
                RestoreContextsLinkageMethod = Method.Unary<RestoreContextsLinkageRequest, RestoreContextsLinkageResponse>(Id, alias, RestoreContextsLinkageMethodId);
            }
        }
        public interface IAppJoinedContextStreamImpl
        {
            Task AppJoinedContextStream(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<AppJoinedContextEvent> responseStream, MethodCallContext context);
        }
        public interface IAppJoinedContextStreamProxy
        {
            IServerStreamingMethodCall<AppJoinedContextEvent> AppJoinedContextStream(Google.Protobuf.WellKnownTypes.Empty request);
        }
        public interface IRestoreContextsLinkageImpl
        {
            Task<RestoreContextsLinkageResponse> RestoreContextsLinkage(RestoreContextsLinkageRequest request, MethodCallContext context);
        }
        public interface IRestoreContextsLinkageProxy
        {
            IUnaryMethodCall<RestoreContextsLinkageResponse> RestoreContextsLinkage(RestoreContextsLinkageRequest request);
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
    public static class AppRegistrationService
    {
        public const string Id = "interop.AppRegistrationService";
        public const string RequestInstanceIdMethodId = "RequestInstanceId";
        public const string RegisterInstanceIdMethodId = "RegisterInstanceId";
        public sealed class Descriptor
        {
            public UnaryMethod<RequestInstanceIdRequest, UniqueId> RequestInstanceIdMethod { get; private set; }
            public UnaryMethod<RegisterInstanceIdRequest, RegisterInstanceIdResponse> RegisterInstanceIdMethod { get; private set; }
            public Descriptor()
            {
                RequestInstanceIdMethod = Method.Unary<RequestInstanceIdRequest, UniqueId>(Id, RequestInstanceIdMethodId);
                RegisterInstanceIdMethod = Method.Unary<RegisterInstanceIdRequest, RegisterInstanceIdResponse>(Id, RegisterInstanceIdMethodId);
            }
            public Descriptor(string alias)
            {
                RequestInstanceIdMethod = Method.Unary<RequestInstanceIdRequest, UniqueId>(Id, alias, RequestInstanceIdMethodId);
                RegisterInstanceIdMethod = Method.Unary<RegisterInstanceIdRequest, RegisterInstanceIdResponse>(Id, alias, RegisterInstanceIdMethodId);
            }
        }
        public interface IRequestInstanceIdImpl
        {
            Task<UniqueId> RequestInstanceId(RequestInstanceIdRequest request, MethodCallContext context);
        }
        public interface IRequestInstanceIdProxy
        {
            IUnaryMethodCall<UniqueId> RequestInstanceId(RequestInstanceIdRequest request);
        }
        public interface IRegisterInstanceIdImpl
        {
            Task<RegisterInstanceIdResponse> RegisterInstanceId(RegisterInstanceIdRequest request, MethodCallContext context);
        }
        public interface IRegisterInstanceIdProxy
        {
            IUnaryMethodCall<RegisterInstanceIdResponse> RegisterInstanceId(RegisterInstanceIdRequest request);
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
}
