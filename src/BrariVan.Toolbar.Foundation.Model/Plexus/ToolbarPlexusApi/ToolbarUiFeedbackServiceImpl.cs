/*
 * Exposes the toolbar's UI feedback operations to Plexus callers by adapting each generated
 * request/response method onto IToolbarUIFeedbackService. Each method unpacks its request into
 * plain arguments and calls the service. It then packs the result into the generated response
 * type. Most service calls are awaited, OpenLogsFolder and OpenConnectivitySettings are called
 * without await, and the Begin variants run their work in the background and answer at once.
 * Streaming methods map the service's observables into response messages and pipe them into the
 * caller's channel with the call's cancellation token. Availability flags come from a second
 * provider, and screen rectangles are converted between the protocol's corner pairs and
 * System.Drawing.Rectangle.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Generated.BrariVan;
using static Generated.BrariVan.ToolbarClient;
using static Generated.BrariVan.ToolbarUIFeedbackService;
using Google.Protobuf.WellKnownTypes;
using Size = System.Drawing.Size;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    /// <summary>
    /// Plexus Api implementation for Toolbar UI feedback service <see cref="IToolbarUIFeedbackServiceExposedImplementation"/>.
    /// </summary>
    internal class ToolbarUiFeedbackServiceImpl : IToolbarUIFeedbackServiceImpl,
        ISendLogsImpl,
        IOpenLogsFolderImpl,
        IOpenContactInformationImpl,
        IOpenSupportMaterialImpl,
        IOpenSupportChatImpl,
        IOpenConnectivitySettingsImpl,
        IRestartToolbarImpl,
        ISetAutoStartModeImpl,
        IGetAutoStartModeImpl,
        ITryOpenChangePasswordSiteImpl,
        ITryOpenSetSecurityQuestionSiteImpl,
        IShowMainWindowImpl,
        IExitToolbarImpl,
        ISendLogsWithoutUiImpl,
        IToolbarRestartRequiredStreamImpl,
        IToolbarShutdownStreamImpl,
        IGetLastLoginInfoImpl,
        IExpireSessionImpl,
        IPerformSessionCutOffImpl,
        IToolbarStateStreamImpl,
        IAppLastLoginStreamImpl,
        IBeginExitToolbarImpl,
        IBeginRestartToolbarImpl,
        IGetOperationsAvailabilityStatusImpl,
        IShowToolbarRestartStateDialogImpl
    {
        /// <summary>
        /// The application-side service that the RPC methods forward to; apart from
        /// GetOperationsAvailabilityStatus, the methods only translate between generated message
        /// types and its arguments and results.
        /// </summary>
        private readonly IToolbarUIFeedbackService _uiFeedbackService;
        /// <summary>
        /// Source of the three menu availability flags read by GetOperationsAvailabilityStatus;
        /// they are read on each call, not cached here.
        /// </summary>
        private readonly ICogMenuOperationAvailabilityStatusProvider _cogMenuOperationAvailabilityStatusProvider;

        /// <summary>
        /// Stores both dependencies; the class keeps no other state, so each call is independent of
        /// earlier ones.
        /// </summary>
        public ToolbarUiFeedbackServiceImpl(IToolbarUIFeedbackService uiFeedbackService, ICogMenuOperationAvailabilityStatusProvider cogMenuOperationAvailabilityStatusProvider)
        {
            _uiFeedbackService = uiFeedbackService;
            _cogMenuOperationAvailabilityStatusProvider = cogMenuOperationAvailabilityStatusProvider;
        }

        /// <summary>
        /// Awaits the service's SendLogs, so the reply is sent only after that task completes, and
        /// an exception from it faults the returned task.
        /// </summary>
        public async Task<Empty> SendLogs(Empty request, MethodCallContext context)
        {
            await _uiFeedbackService.SendLogs();

            return new Empty();
        }

        /// <summary>
        /// OpenLogsFolder is called without await and the reply is an already completed task, so
        /// the caller is answered as soon as the call returns.
        /// </summary>
        public Task<Empty> OpenLogsFolder(Empty request, MethodCallContext context)
        {
            _uiFeedbackService.OpenLogsFolder();
            
            return Task.FromResult(new Empty());
        }

        public async Task<Empty> OpenContactInformation(Empty request, MethodCallContext context)
        {
            await _uiFeedbackService.OpenContactInformation();

            return new Empty();
        }

        public async Task<Empty> OpenSupportMaterial(Empty request, MethodCallContext context)
        {
            await _uiFeedbackService.OpenSupportMaterials();
            
            return new Empty();
        }
        
        public async Task<Empty> OpenSupportChat(Empty request, MethodCallContext context)
        {
            await _uiFeedbackService.OpenSupportChat();
            
            return new Empty();
        }

        /// <summary>
        /// Same pattern as OpenLogsFolder: no await, and the reply completes once the call returns.
        /// </summary>
        public Task<Empty> OpenConnectivitySettings(Empty request, MethodCallContext context)
        {
            _uiFeedbackService.OpenConnectivitySettings();
            
            return Task.FromResult(new Empty());
        }

        public async Task<Empty> SetAutoStartMode(AutoStartMode request, MethodCallContext context)
        {
            // Only the IsAutostartEnabled flag of the request is used.
            await _uiFeedbackService.SetAutostartMode(request.IsAutostartEnabled);

            return new Empty();
        }

        public async Task<AutoStartMode> GetAutoStartMode(Empty request, MethodCallContext context)
        {
            // The service's boolean is wrapped in the same AutoStartMode message that
            // SetAutoStartMode accepts.
            var isAutostartEnabled = await _uiFeedbackService.IsAutostartEnabled();

            return new AutoStartMode()
            {
                IsAutostartEnabled = isAutostartEnabled
            };
        }

        public async Task<UiOperationResult> TryOpenChangePasswordSite(Empty request, MethodCallContext context)
        {
            // The boolean from the service becomes IsSuccess, so a false result is a normal reply
            // rather than an error.
            var isSuccess = await _uiFeedbackService.TryOpenChangePasswordSite();

            return new UiOperationResult
            {
                IsSuccess = isSuccess
            };
        }

        public async Task<UiOperationResult> TryOpenSetSecurityQuestionSite(Empty request, MethodCallContext context)
        {
            var isSuccess = await _uiFeedbackService.TryOpenSetSecurityQuestionSite();

            return new UiOperationResult
            {
                IsSuccess = isSuccess
            };
        }

        public async Task<Empty> ShowMainWindow(Empty request, MethodCallContext context)
        {
            await _uiFeedbackService.ShowMainWindow();

            return new Empty();
        }
        
        public async Task<ExitToolbarResult> ExitToolbar(Empty request, MethodCallContext context)
        {
            // Waits for the service's ExitToolbar and reports its boolean result as Confirmed,
            // unlike BeginExitToolbar, which does not wait.
            var leaveToolbar = await _uiFeedbackService.ExitToolbar();

            return new ExitToolbarResult()
            {
                Confirmed = leaveToolbar
            };
        }

        public Task<ExitToolbarResult> BeginExitToolbar(Empty request, MethodCallContext context)
        {
            // The exit runs in a delegate handed to TaskHelper.RunOnThreadPool and is not awaited;
            // it waits 100 ms before calling ExitToolbar, and that call's boolean result is
            // dropped, so Confirmed in the reply does not depend on it.
            TaskHelper.RunOnThreadPool(async () =>
            {
                await Task.Delay(100);
                await _uiFeedbackService.ExitToolbar();
            });

            return Task.FromResult(new ExitToolbarResult()
            {
                // This is "fire&forget" operation. So we are sure that exit is confirmed.
                Confirmed = true
            });
        }
        
        public async Task<ExitToolbarResult> RestartToolbar(Empty request, MethodCallContext context)
        {
            // Waits for RestartToolbar and reports its result as Confirmed, reusing the
            // ExitToolbarResult type of the exit methods.
            var leaveToolbar = await _uiFeedbackService.RestartToolbar();

            return new ExitToolbarResult()
            {
                Confirmed = leaveToolbar
            };
        }
        
        public Task<ExitToolbarResult> BeginRestartToolbar(Empty request, MethodCallContext context)
        {
            // Same shape as BeginExitToolbar: RestartToolbar runs after a 100 ms delay and its
            // result is dropped.
            TaskHelper.RunOnThreadPool(async () =>
            {
                await Task.Delay(100);
                await _uiFeedbackService.RestartToolbar();
            });

            return Task.FromResult(new ExitToolbarResult()
            {
                // This is "fire&forget" operation. So we are sure that restart is confirmed.
                Confirmed = true
            });
        }


        public async Task<SendLogsWithoutUiResponse> SendLogsWithoutUi(SendLogsRequest request, MethodCallContext context)
        {
            // The call's cancellation token is handed to the service; a null path is read as
            // success, any other value as the archive that was not sent.
            var pathToFile = await _uiFeedbackService.SendLogsWithoutUi(context.CancellationToken);
            
            // Returning empty response if archive doesn't exist.
            var response = new SendLogsWithoutUiResponse();
            if (pathToFile == null)
            {
                response.IsSuccess = new Empty();
            }
            else
            {
                // returning path to failed to be uploaded archive.
                response.PathToFailedToSendLogArchive = pathToFile;
            }

            return response;
        }

        public Task ToolbarRestartRequiredStream(Empty request, global::Plexus.Channels.IWritableChannel<NewAvailableToolbarVersionResponse> responseStream,
            MethodCallContext context)
        {
            // Each version value emitted by ToolbarRestartRequired becomes one
            // NewAvailableToolbarVersionResponse written to the caller's channel; the returned
            // task is the one PipeAsync gives for the call's cancellation token.
            return _uiFeedbackService.ToolbarRestartRequired
                .Select(manifestVersion => new NewAvailableToolbarVersionResponse()
                {
                    Version = manifestVersion,
                }).PipeAsync(responseStream, context.CancellationToken);
        }

        public async Task ToolbarShutdownStream(Empty request, global::Plexus.Channels.IWritableChannel<ToolbarShutdownResponse> responseStream,
            MethodCallContext context)
        {
            // Awaited rather than returned, but otherwise the same: each shutdown detail value
            // becomes one ToolbarShutdownResponse piped to the caller.
            await _uiFeedbackService.ShutdownRequestedEventStream
                .Select(s => new ToolbarShutdownResponse()
                {
                    Details = s
                }).PipeAsync(responseStream, context.CancellationToken);
        }

        public async Task<LastLoginInfo> GetLastLoginInfo(Empty request, MethodCallContext context)
        {
            var loginInfo = await _uiFeedbackService.GetLastLoginInfo();

            return new LastLoginInfo
            {
                UserLogin = loginInfo.UserLogin,
                UtcTimestamp = Timestamp.FromDateTimeOffset(loginInfo.LastLoginTimeUtc ?? DateTimeOffset.MinValue),
                Environment = loginInfo.Environment
            };
        }
        
        public async Task<Empty> ExpireSession(Empty request, MethodCallContext context)
        {
            // Awaited, so the empty reply arrives only once session expiry completes or faults;
            // PerformSessionCutOff below follows the same rule.
            await _uiFeedbackService.ExpireSession();

            return new Empty();
        }

        public async Task<Empty> PerformSessionCutOff(Empty request, MethodCallContext context)
        {
            await _uiFeedbackService.PerformSessionCutOff();

            return new Empty();
        }

        public Task ToolbarStateStream(Empty request, global::Plexus.Channels.IWritableChannel<ToolbarStateChangedEvent> responseStream,
            MethodCallContext context)
        {
            // Each state passes through Convert(ToolbarState) inside Select; a state outside the
            // three mapped values throws there, which Rx turns into an error on the observable
            // instead of a message.
            return _uiFeedbackService.ToolbarStateStream
                .Select(state => new ToolbarStateChangedEvent
                {
                    State = Convert(state)
                }).PipeAsync(responseStream, context.CancellationToken);
        }
        
        /// <summary>
        /// Maps the three domain states one to one onto the generated enum; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static ToolbarStateChangedEvent.Types.ToolbarState Convert(ToolbarState toolbarState)
        {
            switch (toolbarState)
            {
                case ToolbarState.Normal:
                    return ToolbarStateChangedEvent.Types.ToolbarState.Normal;
                case ToolbarState.SessionExpired:
                    return ToolbarStateChangedEvent.Types.ToolbarState.SessionExpired;
                case ToolbarState.PerformingSaturdayCutoff:
                    return ToolbarStateChangedEvent.Types.ToolbarState.PerformingSaturdayCutoff;
                default:
                    throw new ArgumentOutOfRangeException(nameof(toolbarState), toolbarState, null);
            }
        }

        public Task AppLastLoginStream(Empty request, global::Plexus.Channels.IWritableChannel<Generated.BrariVan.AppLastLoginInfo> responseStream,
            MethodCallContext context)
        {
            // Each domain login entry becomes one AppLastLoginInfo carrying its key and
            // LastLoginTime as a protobuf Timestamp.
            return _uiFeedbackService.AppLastLoginStream.Select(info => new Generated.BrariVan.AppLastLoginInfo
            {
                AppKey = info.AppKey,
                LastLoginTime = Timestamp.FromDateTimeOffset(info.LastLoginTime)
            }).PipeAsync(responseStream, context.CancellationToken);
        }

        public Task<OperationsAvailabilityStatusResponse> GetOperationsAvailabilityStatus(Empty request, MethodCallContext context)
        {
            // Built synchronously from the provider's current flags: the reset-password item maps
            // to IsChangePasswordSiteAvailable, set-security-questions to
            // IsSetSecurityQuestionAvailable and support chat to IsSupportChatAvailable.
            var status = new OperationsAvailabilityStatusResponse()
            {
                IsChangePasswordSiteAvailable = _cogMenuOperationAvailabilityStatusProvider.ShowResetPasswordMenuItem,
                IsSetSecurityQuestionAvailable = _cogMenuOperationAvailabilityStatusProvider.ShowSetSecurityQuestionsMenuItem,
                IsSupportChatAvailable = _cogMenuOperationAvailabilityStatusProvider.ShowOpenSupportChatMenuItem
            };

            return Task.FromResult(status);
        }

        public async Task<ShowToolbarRestartStateDialogResponse> ShowToolbarRestartStateDialog(
            ShowToolbarRestartStateDialogRequest request, MethodCallContext context)
        {
            // Both request rectangles are converted from corner pairs to System.Drawing.Rectangle
            // before the service call, and the position it returns is converted back for the
            // reply.
            var initiatorControlPosition = Convert(request.InitiatorControlPosition);
            var initiatorWindowPosition = Convert(request.InitiatorWindowPosition);
            // ConfigureAwait(false) lets the response be built on whatever thread completes the
            // dialog task; nothing after the await needs the caller's context.
            var newDialogPosition = await _uiFeedbackService
                .ShowToolbarRestartStateDialog(initiatorControlPosition, initiatorWindowPosition)
                .ConfigureAwait(false);
            
            return new ShowToolbarRestartStateDialogResponse
            {
                DialogNewPosition = Convert(newDialogPosition)
            };
        }

        /// <summary>
        /// Writes Left/Top as the top-left corner and Right/Bottom as the bottom-right; Right and
        /// Bottom are X+Width and Y+Height, so a rectangle at (10,20) sized 100x50 becomes corners
        /// (10,20) and (110,70).
        /// </summary>
        private ScreenRectanglePosition Convert(Rectangle rectanglePosition)
        {
            return new ScreenRectanglePosition
            {
                TopLeftCorner = new ScreenPointPosition
                {
                    X = rectanglePosition.Left,
                    Y = rectanglePosition.Top
                },
                BottomRightCorner = new ScreenPointPosition
                {
                    X = rectanglePosition.Right,
                    Y = rectanglePosition.Bottom
                }
            };
        }


        /// <summary>
        /// Inverse of the Rectangle overload: the size is the corner difference, so corners (10,20)
        /// and (110,70) give a Rectangle at (10,20) sized 100x50; a bottom-right corner above or
        /// left of the top-left gives a negative height or width.
        /// </summary>
        private static Rectangle Convert(ScreenRectanglePosition rectanglePosition)
        {
            var topLeftPoint = Convert(rectanglePosition.TopLeftCorner);
            var bottomRightPoint = Convert(rectanglePosition.BottomRightCorner);
            var size = new Size(bottomRightPoint.X - topLeftPoint.X, bottomRightPoint.Y - topLeftPoint.Y);
            return new Rectangle(topLeftPoint, size);
        }

        private static Point Convert(ScreenPointPosition position)
        {
            return new Point(position.X, position.Y);
        }
    }
}
