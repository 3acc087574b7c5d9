/*
 * Handles batches of admin-panel user actions that arrive through the user-actions notifier.
 * Initialize hooks the batch callback, which drops actions whose ids are already stored as handled
 * in settings and then runs the send-logs, connectivity-report and check-connectivity handlers
 * concurrently over the rest. Each handler picks out its own action type, waits for the toolbar to
 * finish starting, does its work through the log-shipping, diagnostics or connectivity services,
 * and reports a status back through the notifier. Reporting a status also appends the action ids
 * to the stored handled list, which keeps a redelivered action from running twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.TestConnection;
using BrariVan.Toolbar.DataAccess.UserActionsService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.ClientDiagnostics;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.WebSocket;
using LogManager = Common.Logging.LogManager;

namespace BrariVan.Toolbar.Model.UserActions
{
    [ManualRegistration]
    internal class UserActionsService : IToolbarApplicationService
    {
        private static readonly ILog Log = LogManager.GetLogger<UserActionsService>();

        private readonly IUserActionsNotifier _userActionsNotifier;
        /// <summary>
        /// The factories are called at each use, so the services are resolved when an action runs
        /// rather than when this service is built.
        /// </summary>
        private readonly Func<ILogShippingService> _logShippingServiceFactory;
        private readonly Func<ICheckConnectivityService> _testConnectivityServiceFactory;
        private readonly Func<IClientDiagnosticsReportGenerator> _clientDiagnosticsReportGeneratorFactory;
        private readonly Foundation.Settings.ISettingsProvider _settingsProvider;
        private readonly IWebSocketChecker _webSocketChecker;
        private readonly IToolbarContext _toolbarContext;
        private readonly ICustomSendLogsActionsHandler _customSendLogsActionsHandler;
        private readonly IAppsCache _appsCache;
        
        /// <summary>
        /// Prefix of the shipped-logs message, used both when all logs are sent and when logs are
        /// sent per request.
        /// </summary>
        private const string Message = "Toolbar NG: Addressing SEND_LOGS request from admin panel";

        public UserActionsService(
            IUserActionsNotifier userActionsNotifier, 
            Func<ILogShippingService> logShippingServiceFactory,
            Func<ICheckConnectivityService> testConnectivityServiceFactory,
            Func<IClientDiagnosticsReportGenerator> clientDiagnosticsReportGeneratorFactory,
            Foundation.Settings.ISettingsProvider settingsProvider,
            IWebSocketChecker webSocketChecker,
            IToolbarContext toolbarContext,
            IAppsCache appsCache,
            ICustomSendLogsActionsHandler customSendLogsActionsHandler)
        {
            _userActionsNotifier = userActionsNotifier;
            _logShippingServiceFactory = logShippingServiceFactory;
            _testConnectivityServiceFactory = testConnectivityServiceFactory;
            _clientDiagnosticsReportGeneratorFactory = clientDiagnosticsReportGeneratorFactory;
            _settingsProvider = settingsProvider;
            _webSocketChecker = webSocketChecker;
            _toolbarContext = toolbarContext;
            _appsCache = appsCache;
            _customSendLogsActionsHandler = customSendLogsActionsHandler;
        }

        public Task Initialize()
        {
            // Batches from the notifier reach OnUserActions only after this assignment.
            _userActionsNotifier.OnUserActions = OnUserActions;
            return TaskHelper.CompletedTask;
        }

        private async Task OnUserActions(IUserActionsDto userActionsDto)
        {
            var tasks = new List<Task>();

            var userActions = userActionsDto.UserActions.ToArray();

            var p = await _settingsProvider.GetSettingsAsync<UserActionsSettings>();
            // Stored handled ids are pruned to those still present in the incoming batch, so the
            // stored list does not keep growing. For example, stored {1,2,3} with incoming ids
            // {2,3,4} keeps {2,3}, and only action 4 runs.
            var handledIds = new HashSet<long>(p.HandledIds);
            handledIds.IntersectWith(userActions.Select(x => x.Id));
            await _settingsProvider.UpdateSettings<UserActionsSettings>(x =>
            {
                x.HandledIds = handledIds.ToArray();
                return x;
            });
            
            userActions = userActions.Where(x => !handledIds.Contains(x.Id)).ToArray();
            
            // The three handlers start without awaiting each other, and each one ignores action
            // types it does not own.
            tasks.Add(HandleSendLogs(userActions));
            
            tasks.Add(HandleConnectivityReports(userActions));
            
            tasks.Add(HandleCheckConnectivity(userActions));
            
            await TaskHelper.WhenAll(tasks.ToArray());
        }

        private async Task GetConnectivityReport(IUserActionDto[] userActionDtos)
        {
            // Keys from every action are merged and deduplicated. For example, parameters "a, b"
            // and "b, c" give [a, b, c], which labels the message as app keys='a,b,c' with full
            // check='False'.
            var appKeys = userActionDtos
                .SelectMany(ExtractAppKeys)
                .Distinct()
                .ToArray();

            // An action with no parameters asks for the full report. App keys from the other
            // actions in the group still get their own report below.
            var needFullConfig = userActionDtos.Any(x => string.IsNullOrEmpty(x.Parameters));
            if (needFullConfig)
            {
                await _clientDiagnosticsReportGeneratorFactory().GenerateFullReportFileAsync(true, System.Threading.CancellationToken.None);
            }

            // "ALL" only labels the shipped message when no action named any key.
            var appKeysString = "ALL";
            if (appKeys.Any())
            {
                await _clientDiagnosticsReportGeneratorFactory().GenerateReportFileAsync(appKeys);

                appKeysString = string.Join(",", appKeys);
            }

            var message = $"Toolbar NG: Addressing CONNECTIVITY_REPORT request from admin panel, full check='{needFullConfig}', app keys='{appKeysString}'";
            await _logShippingServiceFactory().SendToolbarLogs(message, LogSource.AdminConnectivity);
        }

        private IEnumerable<string> ExtractAppKeys(IUserActionDto dto)
        {
            // Null becomes an empty string, and blank entries are dropped. For example, " a,,b "
            // gives ["a", "b"], and null gives nothing.
            return (dto.Parameters ?? "").Split(',').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x));
        }

        private IEnumerable<LogRequest> ExtractLogRequests(IUserActionDto dto)
        {
            // Only null is short-circuited here. An empty string still goes through Split and
            // yields one empty entry, which LogRequest.Parse receives; entries it parses to null
            // are dropped.
            if (dto.Parameters == null)
            {
                return Enumerable.Empty<LogRequest>();
            }
            
            return dto.Parameters.Split(',')
                .Select(x => x.Trim())
                .Select(LogRequest.Parse)
                .Where(request => request != null)
                .SelectMany(PopulateCorrelatedLogs)
                .Normalize();
        }

        private IList<LogRequest> PopulateCorrelatedLogs(LogRequest logRequest)
        {
            var logRequests = new List<LogRequest> { logRequest };

            // Add correlated logs

            if (logRequest.AllAppsLog)
            {
                // For a request flagged AllAppsLog, the app's own log request is merged in. It is
                // built from the cached app when the cache knows the key and from the bare key
                // otherwise.
                var app = _appsCache.GetAppOrNull(logRequest.AppKey);
                logRequests = logRequests
                    .Merge(app != null ? LogRequestHelper.GetAppLogRequest(app) : LogRequestHelper.GetAppLogRequest(logRequest.AppKey))
                    .ToList();
            }

            return logRequests;
        }

        private Task HandleCheckConnectivity(IEnumerable<IUserActionDto> userActions)
        {
            // Each CHECK_CONNECTIVITY action is checked and reported on its own, all in parallel.
            // The batched handlers differ: they report one status for every id in the group.
            return Task.WhenAll(userActions.Where(x => x.UserActionType == UserActionType.CHECK_CONNECTIVITY)
                .Select(CheckConnectivity));
        }

        private async Task CheckConnectivity(IUserActionDto userActionDto)
        {
            await _toolbarContext.WaitTillToolbarStarted;

            var id = userActionDto.Id;
            // Null parameters become an empty string, which the Uri constructor rejects, so such
            // an action is reported as Fail with the exception text.
            var uri = (userActionDto.Parameters ?? "").Trim();

            UserActionStatus status;
            string message;
            try
            {
                Uri u = new Uri(uri);
                // ws and wss URIs go to the WebSocket checker, and every other scheme is probed
                // through the connectivity service with the Get method.
                var result = u.Scheme == "ws" || u.Scheme == "wss"
                    ? await _webSocketChecker.CheckConnectivity(uri)
                    : await _testConnectivityServiceFactory().CheckConnectivitySafe(uri, null, DataAccess.ClientDiagnostics.CheckConnectivityMethod.Get);

                status = result.Success ? UserActionStatus.Success : UserActionStatus.Fail;
                message = result.UserMessage;
            }
            catch (Exception ex)
            {
                status = UserActionStatus.Fail;
                message = "Exception: " + ex.Message;
                Log.Error($"Failed to handle {UserActionType.CHECK_CONNECTIVITY} request", ex);
            }

            // This is reached on both success and failure, so every checked action gets a status
            // and is recorded as handled.
            await OnActionsHandled(status, message, id);
        }

        private async Task HandleConnectivityReports(IEnumerable<IUserActionDto> userActionDtos)
        {
            await HandleActions(userActionDtos, GetConnectivityReport, UserActionType.CONNECTIVITY_REPORT);
        }

        private async Task HandleActions(IEnumerable<IUserActionDto> userActionDtos, Func<IUserActionDto[], Task> handler, UserActionType actionType)
        {
            var userActions = userActionDtos.Where(x => x.UserActionType == actionType).ToArray();
            // Returning before the toolbar-start wait lets a batch with no actions of this type
            // finish at once.
            if (!userActions.Any())
            {
                return;
            }

            await _toolbarContext.WaitTillToolbarStarted;
            
            var actionIds = userActions.Select(x => x.Id).ToArray();

            Log.InfoFormat("Processing user action {0} for {1}...", actionType, string.Join(", ", actionIds));

            var status = UserActionStatus.Success;
            string message = null;
            try
            {
                // The handler runs once for the whole group, so one exception marks every id in
                // the group as Fail with the same message.
                await handler(userActions);
            }
            catch (Exception ex)
            {
                status = UserActionStatus.Fail;
                message = "Exception: " + ex.Message;
                Log.Error($"Failed to handle {actionType} request", ex);
            }

            await OnActionsHandled(status, message, actionIds);
        }

        private async Task OnActionsHandled(UserActionStatus status, string message, params long[] actionIds)
        {
            // The status is sent before the ids are stored as handled. If the notifier call
            // throws, the ids are not stored and the actions are not filtered out of a later
            // batch.
            await _userActionsNotifier.UpdateUserActionsStatus(actionIds, status, message);

            await _settingsProvider.UpdateSettings<UserActionsSettings>(x => { x.HandledIds = x.HandledIds.Concat(actionIds).ToArray(); return x; });
        }

        private async Task HandleSendLogs(IUserActionDto[] userActionDtos)
        {
            var actionType = UserActionType.SEND_LOGS;

            var userActions = userActionDtos.Where(x => x.UserActionType == actionType).ToArray();
            if (!userActions.Any())
            {
                return;
            }

            await _toolbarContext.WaitTillToolbarStarted;

            Log.InfoFormat("Processing user action {0} for {1}...", actionType, string.Join(", ", userActions.Select(x => x.Id)));

            // Custom actions are matched by their whole Parameters string, and their handler tasks
            // start here, before any send runs. The dictionary is keyed by action id, and
            // ToDictionary throws if the same id appears twice.
            var userActionOverrides = userActions
                .Where(dto => _customSendLogsActionsHandler.CustomSendLogsActions.Contains(dto.Parameters))
                .ToDictionary(dto => dto.Id, dto => _customSendLogsActionsHandler.HandleCustomLogsRequest(dto)); // start these tasks now - so that no needed data or file are lost/removed/..
            // Actions with null or empty parameters share one send of all logs. All other actions,
            // custom ones included, take the per-request path, which is awaited first.
            var unspecifiedActions = userActions.Where(x => string.IsNullOrEmpty(x.Parameters)).ToArray();
            var appSpecificActions = userActions.Except(unspecifiedActions).ToArray();
            if (appSpecificActions.Any())
            {
                await HandleSendLogsByAppKeys(appSpecificActions, userActionOverrides);
            }

            if (unspecifiedActions.Any())
            {
                await HandleUnspecifiedSendLogs(unspecifiedActions);
            }
        }

        private async Task HandleUnspecifiedSendLogs(IUserActionDto[] userActions)
        {
            Log.Info("Sending unspecified logs");
            
            // HandleActions filters again by SEND_LOGS, waits for start, and reports one shared
            // status for every unspecified action. The lambda does not use its actions argument.
            await HandleActions(userActions, (actions) => _logShippingServiceFactory().SendAllLogs(Message, LogSource.Admin), UserActionType.SEND_LOGS);
        }

        /// <summary>
        /// Two actions match when they have the same runtime type, action type and Parameters
        /// string, compared ordinally. The hash combines the action type with the Parameters hash,
        /// and null parameters hash as 0.
        /// </summary>
        private sealed class UserActionTypeParametersEqualityComparer : IEqualityComparer<IUserActionDto>
        {
            public bool Equals(IUserActionDto x, IUserActionDto y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                if (x.GetType() != y.GetType()) return false;
                return x.UserActionType == y.UserActionType && x.Parameters == y.Parameters;
            }

            public int GetHashCode(IUserActionDto obj)
            {
                unchecked
                {
                    return ((int) obj.UserActionType * 397) ^ (obj.Parameters != null ? obj.Parameters.GetHashCode() : 0);
                }
            }

            public static UserActionsService.UserActionTypeParametersEqualityComparer Instance { get; } = new UserActionsService.UserActionTypeParametersEqualityComparer();
        }

        private async Task HandleSendLogsByAppKeys(IUserActionDto[] userActions, Dictionary<long, Task<IEnumerable<LogRequest>>> logRequestOverride)
        {
            try
            {
                var taskPerRequest = new Dictionary<int, Task<GatherAppsLogsResponseBase>>();
                // Distinct keeps the first action of each type-and-parameters group. For example,
                // if actions 5 and 7 both ask for "appA", logs ship once under action 5's id, and
                // both actions later read the same task.
                foreach (var userAction in userActions.Distinct(UserActionTypeParametersEqualityComparer.Instance))
                {
                    List<LogRequest> logRequests; 
                    if (logRequestOverride.ContainsKey(userAction.Id))
                    {
                        try
                        {
                            logRequests = (await logRequestOverride[userAction.Id]).ToList();
                        }
                        catch (Exception ex)
                        {
                            Log.Error($"Failed to handle custom send-logs request for log request id {userAction.Id}", ex);
                            // A custom handler failure is stored as a faulted task, so every
                            // action sharing these parameters is later reported as Fail.
                            taskPerRequest[UserActionTypeParametersEqualityComparer.Instance.GetHashCode(userAction)] = Task.FromException<GatherAppsLogsResponseBase>(ex);
                            continue;
                        }
                    }
                    else
                    {
                        logRequests = ExtractLogRequests(userAction).Distinct().ToList();
                    }
                    string request = string.Join(", ", logRequests.Select(r => r.ToString()));
                    Log.Info($"Sending logs: original request = '{userAction.Parameters}' enriched request = '{request}', for log request id {userAction.Id}");
                    var message = Message + ", appKeys = " + request;
                    var task = _logShippingServiceFactory().SendAppLogs(message, LogSource.Admin, logRequests);

                    taskPerRequest[UserActionTypeParametersEqualityComparer.Instance.GetHashCode(userAction)] = task;

                    // Awaiting here makes the sends run one after another and ensures each stored
                    // task has finished before the status loop reads it. A failed send is logged,
                    // but its task stays faulted.
                    await task.LogAndIgnoreExceptions(Log, $"Failed to send logs for app, appKeys = {request}");
                }

                // Every original action, including the duplicates skipped above, finds its group's
                // task through the comparer hash.
                foreach (var userAction in userActions)
                {
                    var task = taskPerRequest[UserActionTypeParametersEqualityComparer.Instance.GetHashCode(userAction)];
                    // A completed send with Success is reported as PartiallyFailed if it has
                    // failed keys and as Success if it has none. A faulted send, or one with
                    // Success false, is reported as Fail.
                    UserActionStatus status = task.Status == TaskStatus.RanToCompletion && task.Result.Success
                        ? task.Result.FailedAppKeys.Any() ? UserActionStatus.PartiallyFailed : UserActionStatus.Success
                        : UserActionStatus.Fail;

                    // For a completed send with failed keys, the message joins them as 'key' -
                    // value pairs separated by "; ". In every other case the message is null.
                    string message = task.Status != TaskStatus.RanToCompletion || !task.Result.FailedAppKeys.Any()
                        ? null
                        : "Exceptions: " + string.Join("; ",
                              task.Result.FailedAppKeys.Select(pair => $"'{pair.Key}' - {pair.Value}"));
                    await OnActionsHandled(status, message, userAction.Id);
                }

            }
            catch (Exception ex)
            { 
                // The exception is written to the console and rethrown, so it reaches the WhenAll
                // in OnUserActions. Actions whose status was not yet reported are not recorded as
                // handled.
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
