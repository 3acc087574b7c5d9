// The Plexus service descriptor of AppManagementService: its id, methods and per-method Impl/Proxy interfaces, as in
// 074's EntitlementService.Plexus.cs, from the service definition that 074's AppManagementServiceReflection.cs carries.
using System.Threading.Tasks;
using Plexus.Channels;
using Plexus.Interop;

namespace Generated.BrariVan
{
    #region Runtime initialization code
    /// <summary>
    /// Describes the app management service in the same shape: an id, fifteen method ids, a
    /// Descriptor of typed method definitions, and an Impl and Proxy interface pair per method.
    /// </summary>
    public static class AppManagementService
    {
        /// <summary>
        /// Prefix shared by every method below; each method definition pairs it with one of the
        /// method id strings.
        /// </summary>
        public const string Id = "brarivan.AppManagementService";
        /// <summary>
        /// Each string names a method to the interop layer and must match what the other side uses;
        /// the constant name is only a C# handle for it.
        /// </summary>
        public const string GetAppListMethodId = "GetAppList";
        public const string GetAppInfoMethodId = "GetAppInfo";
        public const string ChangeAppLocationMethodId = "ChangeAppLocation";
        public const string AddCustomLocationMethodId = "AddCustomLocation";
        public const string ModifyCustomLocationMethodId = "ModifyCustomLocation";
        public const string DeleteCustomLocationMethodId = "DeleteCustomLocation";
        public const string SetLaunchOnStartupMethodId = "SetLaunchOnStartup";
        public const string SetIsInMyAppsMethodId = "SetIsInMyApps";
        public const string SetFavoriteMethodId = "SetFavorite";
        public const string RepairAppMethodId = "RepairApp";
        public const string DeleteAppMethodId = "DeleteApp";
        public const string OpenAppInfoMethodId = "OpenAppInfo";
        public const string TryRepairAppMethodId = "TryRepairApp";
        public const string TryDeleteAppMethodId = "TryDeleteApp";
        public const string GetDefaultCustomLocationValueMethodId = "GetDefaultCustomLocationValue";
        /// <summary>
        /// Holds one typed definition per method, each fixing its request and response message
        /// types; the two constructors differ only in whether an alias is passed.
        /// </summary>
        public sealed class Descriptor
        {
            /// <summary>
            /// The only streaming method: one empty request can be answered with many
            /// GetAppListResponse messages.
            /// </summary>
            public ServerStreamingMethod<Google.Protobuf.WellKnownTypes.Empty, GetAppListResponse> GetAppListMethod { get; private set; }
            /// <summary>
            /// Most operations reply with the shared AppOperationResponse type, so clients read the
            /// results of these calls the same way.
            /// </summary>
            public UnaryMethod<GetAppInfoRequest, AppOperationResponse> GetAppInfoMethod { get; private set; }
            public UnaryMethod<ChangeAppLocationRequest, AppOperationResponse> ChangeAppLocationMethod { get; private set; }
            public UnaryMethod<AddCustomLocationRequest, AppOperationResponse> AddCustomLocationMethod { get; private set; }
            public UnaryMethod<ModifyCustomLocationRequest, AppOperationResponse> ModifyCustomLocationMethod { get; private set; }
            public UnaryMethod<DeleteCustomLocationRequest, AppOperationResponse> DeleteCustomLocationMethod { get; private set; }
            public UnaryMethod<SetLaunchOnStartupRequest, AppOperationResponse> SetLaunchOnStartupMethod { get; private set; }
            public UnaryMethod<SetIsInMyAppsRequest, AppOperationResponse> SetIsInMyAppsMethod { get; private set; }
            public UnaryMethod<SetFavoriteRequest, AppOperationResponse> SetFavoriteMethod { get; private set; }
            /// <summary>
            /// Repair, delete and open-info reply with Empty, so a completed call carries no data
            /// beyond its completion.
            /// </summary>
            public UnaryMethod<RepairAppRequest, Google.Protobuf.WellKnownTypes.Empty> RepairAppMethod { get; private set; }
            public UnaryMethod<DeleteAppRequest, Google.Protobuf.WellKnownTypes.Empty> DeleteAppMethod { get; private set; }
            public UnaryMethod<OpenAppInfoRequest, Google.Protobuf.WellKnownTypes.Empty> OpenAppInfoMethod { get; private set; }
            /// <summary>
            /// The two Try methods share one request and one response type; only the method id
            /// tells them apart.
            /// </summary>
            public UnaryMethod<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse> TryRepairAppMethod { get; private set; }
            public UnaryMethod<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse> TryDeleteAppMethod { get; private set; }
            /// <summary>
            /// Takes GetAppInfoRequest as its request but answers with
            /// DefaultCustomLocationValueResponse.
            /// </summary>
            public UnaryMethod<GetAppInfoRequest, DefaultCustomLocationValueResponse> GetDefaultCustomLocationValueMethod { get; private set; }
            public Descriptor()
            {
                // Built with Method.ServerStreaming rather than Method.Unary, matching the
                // property's streaming type.
                GetAppListMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, GetAppListResponse>(Id, GetAppListMethodId);
                GetAppInfoMethod = Method.Unary<GetAppInfoRequest, AppOperationResponse>(Id, GetAppInfoMethodId);
                ChangeAppLocationMethod = Method.Unary<ChangeAppLocationRequest, AppOperationResponse>(Id, ChangeAppLocationMethodId);
                AddCustomLocationMethod = Method.Unary<AddCustomLocationRequest, AppOperationResponse>(Id, AddCustomLocationMethodId);
                ModifyCustomLocationMethod = Method.Unary<ModifyCustomLocationRequest, AppOperationResponse>(Id, ModifyCustomLocationMethodId);
                DeleteCustomLocationMethod = Method.Unary<DeleteCustomLocationRequest, AppOperationResponse>(Id, DeleteCustomLocationMethodId);
                SetLaunchOnStartupMethod = Method.Unary<SetLaunchOnStartupRequest, AppOperationResponse>(Id, SetLaunchOnStartupMethodId);
                SetIsInMyAppsMethod = Method.Unary<SetIsInMyAppsRequest, AppOperationResponse>(Id, SetIsInMyAppsMethodId);
                SetFavoriteMethod = Method.Unary<SetFavoriteRequest, AppOperationResponse>(Id, SetFavoriteMethodId);
                RepairAppMethod = Method.Unary<RepairAppRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, RepairAppMethodId);
                DeleteAppMethod = Method.Unary<DeleteAppRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, DeleteAppMethodId);
                OpenAppInfoMethod = Method.Unary<OpenAppInfoRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, OpenAppInfoMethodId);
                TryRepairAppMethod = Method.Unary<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse>(Id, TryRepairAppMethodId);
                TryDeleteAppMethod = Method.Unary<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse>(Id, TryDeleteAppMethodId);
                GetDefaultCustomLocationValueMethod = Method.Unary<GetAppInfoRequest, DefaultCustomLocationValueResponse>(Id, GetDefaultCustomLocationValueMethodId);
            }
            /// <summary>
            /// The same definitions as above, each with the alias passed between the service id and
            /// the method id; adding a method means adding it to both constructors.
            /// </summary>
            public Descriptor(string alias)
            {
                GetAppListMethod = Method.ServerStreaming<Google.Protobuf.WellKnownTypes.Empty, GetAppListResponse>(Id, alias, GetAppListMethodId);
                GetAppInfoMethod = Method.Unary<GetAppInfoRequest, AppOperationResponse>(Id, alias, GetAppInfoMethodId);
                ChangeAppLocationMethod = Method.Unary<ChangeAppLocationRequest, AppOperationResponse>(Id, alias, ChangeAppLocationMethodId);
                AddCustomLocationMethod = Method.Unary<AddCustomLocationRequest, AppOperationResponse>(Id, alias, AddCustomLocationMethodId);
                ModifyCustomLocationMethod = Method.Unary<ModifyCustomLocationRequest, AppOperationResponse>(Id, alias, ModifyCustomLocationMethodId);
                DeleteCustomLocationMethod = Method.Unary<DeleteCustomLocationRequest, AppOperationResponse>(Id, alias, DeleteCustomLocationMethodId);
                SetLaunchOnStartupMethod = Method.Unary<SetLaunchOnStartupRequest, AppOperationResponse>(Id, alias, SetLaunchOnStartupMethodId);
                SetIsInMyAppsMethod = Method.Unary<SetIsInMyAppsRequest, AppOperationResponse>(Id, alias, SetIsInMyAppsMethodId);
                SetFavoriteMethod = Method.Unary<SetFavoriteRequest, AppOperationResponse>(Id, alias, SetFavoriteMethodId);
                RepairAppMethod = Method.Unary<RepairAppRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, RepairAppMethodId);
                DeleteAppMethod = Method.Unary<DeleteAppRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, DeleteAppMethodId);
                OpenAppInfoMethod = Method.Unary<OpenAppInfoRequest, Google.Protobuf.WellKnownTypes.Empty>(Id, alias, OpenAppInfoMethodId);
                TryRepairAppMethod = Method.Unary<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse>(Id, alias, TryRepairAppMethodId);
                TryDeleteAppMethod = Method.Unary<TryRepairOrDeleteAppRequest, TryRepairOrDeleteAppResponse>(Id, alias, TryDeleteAppMethodId);
                GetDefaultCustomLocationValueMethod = Method.Unary<GetAppInfoRequest, DefaultCustomLocationValueResponse>(Id, alias, GetDefaultCustomLocationValueMethodId);
            }
        }
        /// <summary>
        /// The implementation writes any number of responses to responseStream instead of returning
        /// a single one.
        /// </summary>
        public interface IGetAppListImpl
        {
            Task GetAppList(Google.Protobuf.WellKnownTypes.Empty request, IWritableChannel<GetAppListResponse> responseStream, MethodCallContext context);
        }
        /// <summary>
        /// Returns an IServerStreamingMethodCall rather than the single-response call that the
        /// other proxies return.
        /// </summary>
        public interface IGetAppListProxy
        {
            IServerStreamingMethodCall<GetAppListResponse> GetAppList(Google.Protobuf.WellKnownTypes.Empty request);
        }
        /// <summary>
        /// Each Impl interface is implemented by the serving side and receives the
        /// MethodCallContext; its Proxy partner is the client's view of the same method and returns
        /// a call object instead of a Task.
        /// </summary>
        public interface IGetAppInfoImpl
        {
            Task<AppOperationResponse> GetAppInfo(GetAppInfoRequest request, MethodCallContext context);
        }
        public interface IGetAppInfoProxy
        {
            IUnaryMethodCall<AppOperationResponse> GetAppInfo(GetAppInfoRequest request);
        }
        public interface IChangeAppLocationImpl
        {
            Task<AppOperationResponse> ChangeAppLocation(ChangeAppLocationRequest request, MethodCallContext context);
        }
        public interface IChangeAppLocationProxy
        {
            IUnaryMethodCall<AppOperationResponse> ChangeAppLocation(ChangeAppLocationRequest request);
        }
        /// <summary>
        /// Add, modify and delete custom location each take their own request type but all reply
        /// with AppOperationResponse.
        /// </summary>
        public interface IAddCustomLocationImpl
        {
            Task<AppOperationResponse> AddCustomLocation(AddCustomLocationRequest request, MethodCallContext context);
        }
        public interface IAddCustomLocationProxy
        {
            IUnaryMethodCall<AppOperationResponse> AddCustomLocation(AddCustomLocationRequest request);
        }
        public interface IModifyCustomLocationImpl
        {
            Task<AppOperationResponse> ModifyCustomLocation(ModifyCustomLocationRequest request, MethodCallContext context);
        }
        public interface IModifyCustomLocationProxy
        {
            IUnaryMethodCall<AppOperationResponse> ModifyCustomLocation(ModifyCustomLocationRequest request);
        }
        public interface IDeleteCustomLocationImpl
        {
            Task<AppOperationResponse> DeleteCustomLocation(DeleteCustomLocationRequest request, MethodCallContext context);
        }
        public interface IDeleteCustomLocationProxy
        {
            IUnaryMethodCall<AppOperationResponse> DeleteCustomLocation(DeleteCustomLocationRequest request);
        }
        /// <summary>
        /// Answers with AppOperationResponse, as the other setters do.
        /// </summary>
        public interface ISetLaunchOnStartupImpl
        {
            Task<AppOperationResponse> SetLaunchOnStartup(SetLaunchOnStartupRequest request, MethodCallContext context);
        }
        public interface ISetLaunchOnStartupProxy
        {
            IUnaryMethodCall<AppOperationResponse> SetLaunchOnStartup(SetLaunchOnStartupRequest request);
        }
        public interface ISetIsInMyAppsImpl
        {
            Task<AppOperationResponse> SetIsInMyApps(SetIsInMyAppsRequest request, MethodCallContext context);
        }
        public interface ISetIsInMyAppsProxy
        {
            IUnaryMethodCall<AppOperationResponse> SetIsInMyApps(SetIsInMyAppsRequest request);
        }
        public interface ISetFavoriteImpl
        {
            Task<AppOperationResponse> SetFavorite(SetFavoriteRequest request, MethodCallContext context);
        }
        public interface ISetFavoriteProxy
        {
            IUnaryMethodCall<AppOperationResponse> SetFavorite(SetFavoriteRequest request);
        }
        /// <summary>
        /// The server completes with Empty, and the proxy's call object likewise yields Empty.
        /// </summary>
        public interface IRepairAppImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> RepairApp(RepairAppRequest request, MethodCallContext context);
        }
        public interface IRepairAppProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> RepairApp(RepairAppRequest request);
        }
        /// <summary>
        /// Separate from TryDeleteApp: this method takes DeleteAppRequest and replies only with
        /// Empty.
        /// </summary>
        public interface IDeleteAppImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> DeleteApp(DeleteAppRequest request, MethodCallContext context);
        }
        public interface IDeleteAppProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> DeleteApp(DeleteAppRequest request);
        }
        public interface IOpenAppInfoImpl
        {
            Task<Google.Protobuf.WellKnownTypes.Empty> OpenAppInfo(OpenAppInfoRequest request, MethodCallContext context);
        }
        public interface IOpenAppInfoProxy
        {
            IUnaryMethodCall<Google.Protobuf.WellKnownTypes.Empty> OpenAppInfo(OpenAppInfoRequest request);
        }
        /// <summary>
        /// Shares its message types with TryDeleteApp, so one class can serve both by implementing
        /// both interfaces.
        /// </summary>
        public interface ITryRepairAppImpl
        {
            Task<TryRepairOrDeleteAppResponse> TryRepairApp(TryRepairOrDeleteAppRequest request, MethodCallContext context);
        }
        public interface ITryRepairAppProxy
        {
            IUnaryMethodCall<TryRepairOrDeleteAppResponse> TryRepairApp(TryRepairOrDeleteAppRequest request);
        }
        public interface ITryDeleteAppImpl
        {
            Task<TryRepairOrDeleteAppResponse> TryDeleteApp(TryRepairOrDeleteAppRequest request, MethodCallContext context);
        }
        public interface ITryDeleteAppProxy
        {
            IUnaryMethodCall<TryRepairOrDeleteAppResponse> TryDeleteApp(TryRepairOrDeleteAppRequest request);
        }
        /// <summary>
        /// The request is a GetAppInfoRequest, the same type GetAppInfo takes.
        /// </summary>
        public interface IGetDefaultCustomLocationValueImpl
        {
            Task<DefaultCustomLocationValueResponse> GetDefaultCustomLocationValue(GetAppInfoRequest request, MethodCallContext context);
        }
        public interface IGetDefaultCustomLocationValueProxy
        {
            IUnaryMethodCall<DefaultCustomLocationValueResponse> GetDefaultCustomLocationValue(GetAppInfoRequest request);
        }
        /// <summary>
        /// Returns a new Descriptor on every call, without an alias.
        /// </summary>
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        /// <summary>
        /// Returns a new Descriptor whose methods carry the given alias.
        /// </summary>
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        /// <summary>
        /// Built once at class initialization, equal to CreateDescriptor() but shared by every
        /// user.
        /// </summary>
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    #endregion
}

