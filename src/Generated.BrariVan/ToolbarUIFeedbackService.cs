// Generated. DO NOT EDIT!
using Google.Protobuf.WellKnownTypes;
using Plexus.Channels;
using Plexus.Interop;
using Method = Plexus.Interop.Method;
using System.Threading.Tasks;

namespace Generated.BrariVan
{
    public static class ToolbarUIFeedbackService
    {
        public const string Id = "brarivan.ToolbarUIFeedbackService";
        public const string SendLogsMethodId = "SendLogs";
        public const string OpenLogsFolderMethodId = "OpenLogsFolder";
        public const string OpenContactInformationMethodId = "OpenContactInformation";
        public const string OpenSupportMaterialMethodId = "OpenSupportMaterial";
        public const string OpenSupportChatMethodId = "OpenSupportChat";
        public const string OpenConnectivitySettingsMethodId = "OpenConnectivitySettings";
        public const string RestartToolbarMethodId = "RestartToolbar";
        public const string SetAutoStartModeMethodId = "SetAutoStartMode";
        public const string GetAutoStartModeMethodId = "GetAutoStartMode";
        public const string ShowMainWindowMethodId = "ShowMainWindow";
        public const string ExitToolbarMethodId = "ExitToolbar";
        public const string GetOperationsAvailabilityStatusMethodId = "GetOperationsAvailabilityStatus";
        public const string TryOpenChangePasswordSiteMethodId = "TryOpenChangePasswordSite";
        public const string TryOpenSetSecurityQuestionSiteMethodId = "TryOpenSetSecurityQuestionSite";
        public const string BeginRestartToolbarMethodId = "BeginRestartToolbar";
        public const string BeginExitToolbarMethodId = "BeginExitToolbar";
        public const string SendLogsWithoutUiMethodId = "SendLogsWithoutUi";
        public const string ToolbarRestartRequiredStreamMethodId = "ToolbarRestartRequiredStream";
        public const string ToolbarShutdownStreamMethodId = "ToolbarShutdownStream";
        public const string ToolbarStateStreamMethodId = "ToolbarStateStream";
        public const string ShowToolbarRestartStateDialogMethodId = "ShowToolbarRestartStateDialog";
        public const string AppLastLoginStreamMethodId = "AppLastLoginStream";
        public const string GetLastLoginInfoMethodId = "GetLastLoginInfo";
        public const string ExpireSessionMethodId = "ExpireSession";
        public const string PerformSessionCutOffMethodId = "PerformSessionCutOff";

        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }

        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }

        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();

        public sealed class Descriptor
        {
            public UnaryMethod<Empty, Empty> SendLogsMethod { get; private set; }
            public UnaryMethod<Empty, Empty> OpenLogsFolderMethod { get; private set; }
            public UnaryMethod<Empty, Empty> OpenContactInformationMethod { get; private set; }
            public UnaryMethod<Empty, Empty> OpenSupportMaterialMethod { get; private set; }
            public UnaryMethod<Empty, Empty> OpenSupportChatMethod { get; private set; }
            public UnaryMethod<Empty, Empty> OpenConnectivitySettingsMethod { get; private set; }
            public UnaryMethod<Empty, ExitToolbarResult> RestartToolbarMethod { get; private set; }
            public UnaryMethod<AutoStartMode, Empty> SetAutoStartModeMethod { get; private set; }
            public UnaryMethod<Empty, AutoStartMode> GetAutoStartModeMethod { get; private set; }
            public UnaryMethod<Empty, Empty> ShowMainWindowMethod { get; private set; }
            public UnaryMethod<Empty, ExitToolbarResult> ExitToolbarMethod { get; private set; }
            public UnaryMethod<Empty, OperationsAvailabilityStatusResponse> GetOperationsAvailabilityStatusMethod { get; private set; }
            public UnaryMethod<Empty, UiOperationResult> TryOpenChangePasswordSiteMethod { get; private set; }
            public UnaryMethod<Empty, UiOperationResult> TryOpenSetSecurityQuestionSiteMethod { get; private set; }
            public UnaryMethod<Empty, ExitToolbarResult> BeginRestartToolbarMethod { get; private set; }
            public UnaryMethod<Empty, ExitToolbarResult> BeginExitToolbarMethod { get; private set; }
            public UnaryMethod<SendLogsRequest, SendLogsWithoutUiResponse> SendLogsWithoutUiMethod { get; private set; }
            public ServerStreamingMethod<Empty, NewAvailableToolbarVersionResponse> ToolbarRestartRequiredStreamMethod { get; private set; }
            public ServerStreamingMethod<Empty, ToolbarShutdownResponse> ToolbarShutdownStreamMethod { get; private set; }
            public ServerStreamingMethod<Empty, ToolbarStateChangedEvent> ToolbarStateStreamMethod { get; private set; }
            public UnaryMethod<ShowToolbarRestartStateDialogRequest, ShowToolbarRestartStateDialogResponse> ShowToolbarRestartStateDialogMethod { get; private set; }
            public ServerStreamingMethod<Empty, AppLastLoginInfo> AppLastLoginStreamMethod { get; private set; }
            public UnaryMethod<Empty, LastLoginInfo> GetLastLoginInfoMethod { get; private set; }
            public UnaryMethod<Empty, Empty> ExpireSessionMethod { get; private set; }
            public UnaryMethod<Empty, Empty> PerformSessionCutOffMethod { get; private set; }

            public Descriptor()
            {
                SendLogsMethod = Method.Unary<Empty, Empty>(Id, SendLogsMethodId);
                OpenLogsFolderMethod = Method.Unary<Empty, Empty>(Id, OpenLogsFolderMethodId);
                OpenContactInformationMethod = Method.Unary<Empty, Empty>(Id, OpenContactInformationMethodId);
                OpenSupportMaterialMethod = Method.Unary<Empty, Empty>(Id, OpenSupportMaterialMethodId);
                OpenSupportChatMethod = Method.Unary<Empty, Empty>(Id, OpenSupportChatMethodId);
                OpenConnectivitySettingsMethod = Method.Unary<Empty, Empty>(Id, OpenConnectivitySettingsMethodId);
                RestartToolbarMethod = Method.Unary<Empty, ExitToolbarResult>(Id, RestartToolbarMethodId);
                SetAutoStartModeMethod = Method.Unary<AutoStartMode, Empty>(Id, SetAutoStartModeMethodId);
                GetAutoStartModeMethod = Method.Unary<Empty, AutoStartMode>(Id, GetAutoStartModeMethodId);
                ShowMainWindowMethod = Method.Unary<Empty, Empty>(Id, ShowMainWindowMethodId);
                ExitToolbarMethod = Method.Unary<Empty, ExitToolbarResult>(Id, ExitToolbarMethodId);
                GetOperationsAvailabilityStatusMethod = Method.Unary<Empty, OperationsAvailabilityStatusResponse>(Id, GetOperationsAvailabilityStatusMethodId);
                TryOpenChangePasswordSiteMethod = Method.Unary<Empty, UiOperationResult>(Id, TryOpenChangePasswordSiteMethodId);
                TryOpenSetSecurityQuestionSiteMethod = Method.Unary<Empty, UiOperationResult>(Id, TryOpenSetSecurityQuestionSiteMethodId);
                BeginRestartToolbarMethod = Method.Unary<Empty, ExitToolbarResult>(Id, BeginRestartToolbarMethodId);
                BeginExitToolbarMethod = Method.Unary<Empty, ExitToolbarResult>(Id, BeginExitToolbarMethodId);
                SendLogsWithoutUiMethod = Method.Unary<SendLogsRequest, SendLogsWithoutUiResponse>(Id, SendLogsWithoutUiMethodId);
                ToolbarRestartRequiredStreamMethod = Method.ServerStreaming<Empty, NewAvailableToolbarVersionResponse>(Id, ToolbarRestartRequiredStreamMethodId);
                ToolbarShutdownStreamMethod = Method.ServerStreaming<Empty, ToolbarShutdownResponse>(Id, ToolbarShutdownStreamMethodId);
                ToolbarStateStreamMethod = Method.ServerStreaming<Empty, ToolbarStateChangedEvent>(Id, ToolbarStateStreamMethodId);
                ShowToolbarRestartStateDialogMethod = Method.Unary<ShowToolbarRestartStateDialogRequest, ShowToolbarRestartStateDialogResponse>(Id, ShowToolbarRestartStateDialogMethodId);
                AppLastLoginStreamMethod = Method.ServerStreaming<Empty, AppLastLoginInfo>(Id, AppLastLoginStreamMethodId);
                GetLastLoginInfoMethod = Method.Unary<Empty, LastLoginInfo>(Id, GetLastLoginInfoMethodId);
                ExpireSessionMethod = Method.Unary<Empty, Empty>(Id, ExpireSessionMethodId);
                PerformSessionCutOffMethod = Method.Unary<Empty, Empty>(Id, PerformSessionCutOffMethodId);
            }

            public Descriptor(string alias)
            {
                SendLogsMethod = Method.Unary<Empty, Empty>(Id, alias, SendLogsMethodId);
                OpenLogsFolderMethod = Method.Unary<Empty, Empty>(Id, alias, OpenLogsFolderMethodId);
                OpenContactInformationMethod = Method.Unary<Empty, Empty>(Id, alias, OpenContactInformationMethodId);
                OpenSupportMaterialMethod = Method.Unary<Empty, Empty>(Id, alias, OpenSupportMaterialMethodId);
                OpenSupportChatMethod = Method.Unary<Empty, Empty>(Id, alias, OpenSupportChatMethodId);
                OpenConnectivitySettingsMethod = Method.Unary<Empty, Empty>(Id, alias, OpenConnectivitySettingsMethodId);
                RestartToolbarMethod = Method.Unary<Empty, ExitToolbarResult>(Id, alias, RestartToolbarMethodId);
                SetAutoStartModeMethod = Method.Unary<AutoStartMode, Empty>(Id, alias, SetAutoStartModeMethodId);
                GetAutoStartModeMethod = Method.Unary<Empty, AutoStartMode>(Id, alias, GetAutoStartModeMethodId);
                ShowMainWindowMethod = Method.Unary<Empty, Empty>(Id, alias, ShowMainWindowMethodId);
                ExitToolbarMethod = Method.Unary<Empty, ExitToolbarResult>(Id, alias, ExitToolbarMethodId);
                GetOperationsAvailabilityStatusMethod = Method.Unary<Empty, OperationsAvailabilityStatusResponse>(Id, alias, GetOperationsAvailabilityStatusMethodId);
                TryOpenChangePasswordSiteMethod = Method.Unary<Empty, UiOperationResult>(Id, alias, TryOpenChangePasswordSiteMethodId);
                TryOpenSetSecurityQuestionSiteMethod = Method.Unary<Empty, UiOperationResult>(Id, alias, TryOpenSetSecurityQuestionSiteMethodId);
                BeginRestartToolbarMethod = Method.Unary<Empty, ExitToolbarResult>(Id, alias, BeginRestartToolbarMethodId);
                BeginExitToolbarMethod = Method.Unary<Empty, ExitToolbarResult>(Id, alias, BeginExitToolbarMethodId);
                SendLogsWithoutUiMethod = Method.Unary<SendLogsRequest, SendLogsWithoutUiResponse>(Id, alias, SendLogsWithoutUiMethodId);
                ToolbarRestartRequiredStreamMethod = Method.ServerStreaming<Empty, NewAvailableToolbarVersionResponse>(Id, alias, ToolbarRestartRequiredStreamMethodId);
                ToolbarShutdownStreamMethod = Method.ServerStreaming<Empty, ToolbarShutdownResponse>(Id, alias, ToolbarShutdownStreamMethodId);
                ToolbarStateStreamMethod = Method.ServerStreaming<Empty, ToolbarStateChangedEvent>(Id, alias, ToolbarStateStreamMethodId);
                ShowToolbarRestartStateDialogMethod = Method.Unary<ShowToolbarRestartStateDialogRequest, ShowToolbarRestartStateDialogResponse>(Id, alias, ShowToolbarRestartStateDialogMethodId);
                AppLastLoginStreamMethod = Method.ServerStreaming<Empty, AppLastLoginInfo>(Id, alias, AppLastLoginStreamMethodId);
                GetLastLoginInfoMethod = Method.Unary<Empty, LastLoginInfo>(Id, alias, GetLastLoginInfoMethodId);
                ExpireSessionMethod = Method.Unary<Empty, Empty>(Id, alias, ExpireSessionMethodId);
                PerformSessionCutOffMethod = Method.Unary<Empty, Empty>(Id, alias, PerformSessionCutOffMethodId);
            }
        }

        public interface ISendLogsProxy
        {
            IUnaryMethodCall<Empty> SendLogs(Empty request);
        }

        public interface ISendLogsImpl
        {
            Task<Empty> SendLogs(Empty request, MethodCallContext context);
        }

        public interface IOpenLogsFolderProxy
        {
            IUnaryMethodCall<Empty> OpenLogsFolder(Empty request);
        }

        public interface IOpenLogsFolderImpl
        {
            Task<Empty> OpenLogsFolder(Empty request, MethodCallContext context);
        }

        public interface IOpenContactInformationProxy
        {
            IUnaryMethodCall<Empty> OpenContactInformation(Empty request);
        }

        public interface IOpenContactInformationImpl
        {
            Task<Empty> OpenContactInformation(Empty request, MethodCallContext context);
        }

        public interface IOpenSupportMaterialProxy
        {
            IUnaryMethodCall<Empty> OpenSupportMaterial(Empty request);
        }

        public interface IOpenSupportMaterialImpl
        {
            Task<Empty> OpenSupportMaterial(Empty request, MethodCallContext context);
        }

        public interface IOpenSupportChatProxy
        {
            IUnaryMethodCall<Empty> OpenSupportChat(Empty request);
        }

        public interface IOpenSupportChatImpl
        {
            Task<Empty> OpenSupportChat(Empty request, MethodCallContext context);
        }

        public interface IOpenConnectivitySettingsProxy
        {
            IUnaryMethodCall<Empty> OpenConnectivitySettings(Empty request);
        }

        public interface IOpenConnectivitySettingsImpl
        {
            Task<Empty> OpenConnectivitySettings(Empty request, MethodCallContext context);
        }

        public interface IRestartToolbarProxy
        {
            IUnaryMethodCall<ExitToolbarResult> RestartToolbar(Empty request);
        }

        public interface IRestartToolbarImpl
        {
            Task<ExitToolbarResult> RestartToolbar(Empty request, MethodCallContext context);
        }

        public interface ISetAutoStartModeProxy
        {
            IUnaryMethodCall<Empty> SetAutoStartMode(AutoStartMode request);
        }

        public interface ISetAutoStartModeImpl
        {
            Task<Empty> SetAutoStartMode(AutoStartMode request, MethodCallContext context);
        }

        public interface IGetAutoStartModeProxy
        {
            IUnaryMethodCall<AutoStartMode> GetAutoStartMode(Empty request);
        }

        public interface IGetAutoStartModeImpl
        {
            Task<AutoStartMode> GetAutoStartMode(Empty request, MethodCallContext context);
        }

        public interface IShowMainWindowProxy
        {
            IUnaryMethodCall<Empty> ShowMainWindow(Empty request);
        }

        public interface IShowMainWindowImpl
        {
            Task<Empty> ShowMainWindow(Empty request, MethodCallContext context);
        }

        public interface IExitToolbarProxy
        {
            IUnaryMethodCall<ExitToolbarResult> ExitToolbar(Empty request);
        }

        public interface IExitToolbarImpl
        {
            Task<ExitToolbarResult> ExitToolbar(Empty request, MethodCallContext context);
        }

        public interface IGetOperationsAvailabilityStatusProxy
        {
            IUnaryMethodCall<OperationsAvailabilityStatusResponse> GetOperationsAvailabilityStatus(Empty request);
        }

        public interface IGetOperationsAvailabilityStatusImpl
        {
            Task<OperationsAvailabilityStatusResponse> GetOperationsAvailabilityStatus(Empty request, MethodCallContext context);
        }

        public interface ITryOpenChangePasswordSiteProxy
        {
            IUnaryMethodCall<UiOperationResult> TryOpenChangePasswordSite(Empty request);
        }

        public interface ITryOpenChangePasswordSiteImpl
        {
            Task<UiOperationResult> TryOpenChangePasswordSite(Empty request, MethodCallContext context);
        }

        public interface ITryOpenSetSecurityQuestionSiteProxy
        {
            IUnaryMethodCall<UiOperationResult> TryOpenSetSecurityQuestionSite(Empty request);
        }

        public interface ITryOpenSetSecurityQuestionSiteImpl
        {
            Task<UiOperationResult> TryOpenSetSecurityQuestionSite(Empty request, MethodCallContext context);
        }

        public interface IBeginRestartToolbarProxy
        {
            IUnaryMethodCall<ExitToolbarResult> BeginRestartToolbar(Empty request);
        }

        public interface IBeginRestartToolbarImpl
        {
            Task<ExitToolbarResult> BeginRestartToolbar(Empty request, MethodCallContext context);
        }

        public interface IBeginExitToolbarProxy
        {
            IUnaryMethodCall<ExitToolbarResult> BeginExitToolbar(Empty request);
        }

        public interface IBeginExitToolbarImpl
        {
            Task<ExitToolbarResult> BeginExitToolbar(Empty request, MethodCallContext context);
        }

        public interface ISendLogsWithoutUiProxy
        {
            IUnaryMethodCall<SendLogsWithoutUiResponse> SendLogsWithoutUi(SendLogsRequest request);
        }

        public interface ISendLogsWithoutUiImpl
        {
            Task<SendLogsWithoutUiResponse> SendLogsWithoutUi(SendLogsRequest request, MethodCallContext context);
        }

        public interface IToolbarRestartRequiredStreamProxy
        {
            IServerStreamingMethodCall<NewAvailableToolbarVersionResponse> ToolbarRestartRequiredStream(Empty request);
        }

        public interface IToolbarRestartRequiredStreamImpl
        {
            Task ToolbarRestartRequiredStream(Empty request, IWritableChannel<NewAvailableToolbarVersionResponse> responseStream, MethodCallContext context);
        }

        public interface IToolbarShutdownStreamProxy
        {
            IServerStreamingMethodCall<ToolbarShutdownResponse> ToolbarShutdownStream(Empty request);
        }

        public interface IToolbarShutdownStreamImpl
        {
            Task ToolbarShutdownStream(Empty request, IWritableChannel<ToolbarShutdownResponse> responseStream, MethodCallContext context);
        }

        public interface IToolbarStateStreamProxy
        {
            IServerStreamingMethodCall<ToolbarStateChangedEvent> ToolbarStateStream(Empty request);
        }

        public interface IToolbarStateStreamImpl
        {
            Task ToolbarStateStream(Empty request, IWritableChannel<ToolbarStateChangedEvent> responseStream, MethodCallContext context);
        }

        public interface IShowToolbarRestartStateDialogProxy
        {
            IUnaryMethodCall<ShowToolbarRestartStateDialogResponse> ShowToolbarRestartStateDialog(ShowToolbarRestartStateDialogRequest request);
        }

        public interface IShowToolbarRestartStateDialogImpl
        {
            Task<ShowToolbarRestartStateDialogResponse> ShowToolbarRestartStateDialog(ShowToolbarRestartStateDialogRequest request, MethodCallContext context);
        }

        public interface IAppLastLoginStreamProxy
        {
            IServerStreamingMethodCall<AppLastLoginInfo> AppLastLoginStream(Empty request);
        }

        public interface IAppLastLoginStreamImpl
        {
            Task AppLastLoginStream(Empty request, IWritableChannel<AppLastLoginInfo> responseStream, MethodCallContext context);
        }

        public interface IGetLastLoginInfoProxy
        {
            IUnaryMethodCall<LastLoginInfo> GetLastLoginInfo(Empty request);
        }

        public interface IGetLastLoginInfoImpl
        {
            Task<LastLoginInfo> GetLastLoginInfo(Empty request, MethodCallContext context);
        }

        public interface IExpireSessionProxy
        {
            IUnaryMethodCall<Empty> ExpireSession(Empty request);
        }

        public interface IExpireSessionImpl
        {
            Task<Empty> ExpireSession(Empty request, MethodCallContext context);
        }

        public interface IPerformSessionCutOffProxy
        {
            IUnaryMethodCall<Empty> PerformSessionCutOff(Empty request);
        }

        public interface IPerformSessionCutOffImpl
        {
            Task<Empty> PerformSessionCutOff(Empty request, MethodCallContext context);
        }
    }
}
