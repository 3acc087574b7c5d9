/*
 * Sends toolbar analytics events as JSON to a server endpoint and keeps them going out for a while
 * after the web SSO session ends. Each public Register method builds a key/value dictionary and
 * passes it to PublishEventAndRegisterTask. That method runs the send on the thread pool and
 * records the task in a shared set, so a shutdown handler can wait for pending sends. PublishEvent
 * adds common fields, serializes the data and issues a PUT. The abstract base class chooses the
 * HTTP client: the normal lazy client while SAML authentication holds, or a cookie-based client
 * built from the invalidated session until that session's expiry, and no send at all when neither
 * exists.
 */
using System;
using ShutdownReason = BrariVan.Toolbar.DataAccess.Analytic.ShutdownReason;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.DataAccess.Http.AuthenticationService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Proxy;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.DataAccess.Certificates;

namespace BrariVan.Toolbar.DataAccess.Http.MISService
{
    /// <summary>
    /// Analytics client. Every send goes through PublishEvent, which returns false on any failure,
    /// so callers are never blocked by errors from the analytics server.
    /// </summary>
    [ManualRegistration]
    public class MISServiceClient : ProlongatedSessionServiceClientBase, IMISServiceClient
    {
	    private static readonly ILog Log = LogManager.GetLogger<MISServiceClient>();

        private const string MisEventUrl = "/tbws/api/mis/event";
        private const string SecondaryLoginType = "SecondaryLogin";

        private readonly IJsonSerializer _jsonSerializer;
        private readonly IToolbarVersionProvider _versionProvider;

        /// <summary>
        /// Holds the tasks registered by RegisterTask. Continuations remove tasks from it as they
        /// finish, and WhenAllTasksCompleted reads it at shutdown, so several threads share it.
        /// </summary>
        private readonly ConcurrentSet<Task> _runningTasks = new ConcurrentSet<Task>();
        private readonly Lazy<bool> _reportIpAddressFlag;
        private readonly Lazy<IHttpClientFacade> _httpClient;
        private readonly Lazy<string> _clientIp;
        private IDisposable _anchor;

	    public MISServiceClient(IHttpClientFactory httpClientFactory, IToolbarContext toolbarContext, IJsonSerializer jsonSerializer, IToolbarVersionProvider versionProvider, IFeatureFlagManager featureFlagManager, IWebSsoCookieAppender webSsoCookieAppender)
            : base(webSsoCookieAppender, httpClientFactory, toolbarContext)
        {
            Argument.RequireNotNull(jsonSerializer, nameof(jsonSerializer));
            Argument.RequireNotNull(versionProvider, nameof(versionProvider));
		    Argument.RequireNotNull(featureFlagManager, nameof(featureFlagManager));

            _jsonSerializer = jsonSerializer;
            _versionProvider = versionProvider;
            // The flag is negated, so the client IP is reported only when the disable flag yields
            // false; the fallback value true keeps IP reporting off. Lazy evaluates this once, so
            // later flag changes are ignored.
            _reportIpAddressFlag = new Lazy<bool>(() => !featureFlagManager.GetFlagValueIfInitializedOrDefault(
                "toolbar.analytics.disable_report_ip_address_flag", true));

            // The DNS lookup runs at most once, on the first launch event that reports the IP.
            _clientIp = new Lazy<string>(RetrieveLocalIPAddress);

            // Created on first send and reused for every event that has no override client; it is
            // disposed through _anchor.
            _httpClient = new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(
                keepAlive: RequestOption.DisableKeepAlive,
                requestTimeout : RequestOption.TimeoutIs10Sec,
                retryOnFail: RequestOption.DisableRetry,
                overrideCookieContainer: null,
                sessionId: null));


            // Default source tag that PublishEvent writes into each payload; the public setter can
            // replace it before later sends.
            EventSource = "TOOLBAR_NG";

            // The anchor undoes this subscription on Dispose, together with the disposal tied to
            // the lazy client.
            _toolbarContext.ToolbarShuttingDown += RegisterShuttingDownHandler;
            _anchor = new CompositeDisposable(
                new ActionDisposable(() => _toolbarContext.ToolbarShuttingDown -= RegisterShuttingDownHandler),
                _httpClient.ToDisposable());
        }

        /// <summary>
        /// Hands WhenAllTasksCompleted to the shutdown's operation callback so that shutdown can
        /// await sends still in flight.
        /// </summary>
        private void RegisterShuttingDownHandler(RegisterAsyncOperation operation)
        {
            operation(WhenAllTasksCompleted);
        }

	    public string EventSource { set; get; }

	    /// <summary>
	    /// The base class uses this address for the cookie-based client it builds after the session
	    /// is invalidated.
	    /// </summary>
	    protected override Uri ClientUri => _toolbarContext.Location.ToolbarServerUri;

	    #region App
        public async Task RegisterAppLaunched(IMISAppLaunchEvent evt)
        {
            // Generic wire keys carry some values here: AppInstanceId goes under "systemLocale"
            // and ReferrerAppKey under "certificateIssuer". The key, not the property name, is
            // what the server receives.
            var data = new Dictionary<string, object>
            {
                {"appName", evt.AppName.ToString(CultureInfo.InvariantCulture)},
                {"appKey", evt.AppKey.ToString(CultureInfo.InvariantCulture)},
                {"appLocation", evt.AppLocation},
                {"referrer", evt.Referrer.ToWireFormat()},
                {"updateTimeMs", (long)evt.UpdateDuration.TotalMilliseconds},
                {"startupTimeMs", (long)evt.StartupDuration.TotalMilliseconds},
                {"startPrepUpTimeMs", (long)evt.TermAndConditionsCheckDuration.TotalMilliseconds},
                {"result", evt.AppLocationUrl},
                {"systemLocale", evt.AppInstanceId},
                {"certificateIssuer", evt.ReferrerAppKey }
			};

            // "clientIp" is left out entirely when IP reporting is off; it is not sent as an empty
            // value.
            if (_reportIpAddressFlag.Value)
            {
                data.Add("clientIp", _clientIp.Value);
            }

            // Awaiting waits for the thread-pool send to finish. Its bool result is discarded.
            await PublishEventAndRegisterTask("launch-app", data);
        }

        public async Task RegisterAppFailedToStart(string appName, string appKey, string appInstanceId, string reason)
        {
            var data = new Dictionary<string, object>
            {
                {"appName", appName},
                {"reason", reason},
                {"appKey", appKey},
                {"systemLocale", appInstanceId}
            };

            await PublishEventAndRegisterTask("fail-launch-app", data);
        }

        public async Task RegisterAppClosed(string appName, string appKey, string appInstanceId, int exitCode, AppClosingReason reason)
        {
            // The numeric exit code travels under "reason" as an invariant string, and the closing
            // reason's description text travels under "result".
            var data = new Dictionary<string, object>
            {
                {"appName", appName},
                {"appKey", appKey},
                {"reason", exitCode.ToString(CultureInfo.InvariantCulture)},
                {"result", reason.GetEnumDescriptionAttributeValueSafe()},
                {"systemLocale", appInstanceId}
            };

            await PublishEventAndRegisterTask("close-app", data);
        }

        public async Task RegisterFeaturedAppCall(string promoName, string location)
        {
            var data = new Dictionary<string, object>
            {
                {"promoName", promoName},
                {"url", location},
                {"referrer", "MYAPPS_FLYOUT"}
            };

            await PublishEventAndRegisterTask("launch-promo", data);
        }

        public async Task RegisterAppLaunchTech(MISAppLaunchTechEvent evt)
        {
            var data = new Dictionary<string, object>
            {
                {"appName", evt.AppName.ToString(CultureInfo.InvariantCulture)},
                {"appKey", evt.AppKey.ToString(CultureInfo.InvariantCulture)},
                {"appLocation", evt.Location},
                {"searchQuery", evt.LocationUrl},
                {"referrer", evt.Referrer.ToWireFormat()},
                {"result", evt.Result.ToString()},
                {"reason", evt.Reason},
                {"type", evt.AppType.ToString()},
                {"osSessionType", evt.VisualContainer.ToString()},
                {"systemLocale", evt.AppInstanceId},
                {"updateTimeMs", (long)evt.UpdateDuration.TotalMilliseconds},
                {"startupTimeMs", (long)evt.StartupDuration.TotalMilliseconds},
                {"certificateIssuer", evt.ReferrerAppKey}
            };
            await PublishEventAndRegisterTask("launch-app-technical", data).ConfigureAwait(false);
        }

        #endregion

        #region Environment

        public async Task RegisterSystemSpec(
            long availableMemoryMb,
            string processor,
            string osVersion,
            string culture,
            string defaultBrowser,
            string flashVersion,
            string dotNetVersion,
            string availableJWSVersion,
            string availablePlugins,
            string osSessionType,
            bool? autostartEnabled,
            string[] adobeReaderVersions,
            string[] dotNetUpdates,
            IVideoAdapterInfo videoAdapterInfo,
            string windowsTheme)
        {
            // string.Join throws ArgumentNullException if either string array is null, before
            // anything is sent. A null autostartEnabled becomes "Unknown"; otherwise it becomes
            // "True" or "False".
            var data = new Dictionary<string, object>
            {
                {"osVersion", osVersion},
                {"osSessionType", osSessionType},
                {"availableJWSVersion", availableJWSVersion},
                {"supportedDotNetVersion", dotNetVersion},
                {"cpuSpec", processor},
                {"systemDefaultBrowser", defaultBrowser},
                {"availableMemoryMB", availableMemoryMb},
                {"availablePlugins", availablePlugins},
                {"systemLocale", culture},
                {"availableFlashVersion", flashVersion},
                {"details", string.Join("; ", adobeReaderVersions)},
                {"result", VideoAdapterInfoAsMisString(videoAdapterInfo)},
                {"referrer", string.Join("; ", dotNetUpdates)},
                {"reason", autostartEnabled?.ToString(CultureInfo.InvariantCulture) ?? "Unknown"},
                {"type", windowsTheme}
            };

            await PublishEventAndRegisterTask("system-spec", data);
        }

        /// <summary>
        /// Flattens the adapter into one string, for example
        /// "VideoAdapterName=A;VideoDriverVersion=B;…;WpfRenderingTier=2". A null videoAdapterInfo
        /// throws NullReferenceException.
        /// </summary>
        private static string VideoAdapterInfoAsMisString(IVideoAdapterInfo videoAdapterInfo)
        {
            return "VideoAdapterName=" + videoAdapterInfo.VideoAdapterName +
                                             ";VideoDriverVersion=" + videoAdapterInfo.VideoDriverVersion +
                                             ";VideoDriverDate=" + videoAdapterInfo.VideoDriverDate +
                                             ";VideoMode=" + videoAdapterInfo.VideoMode +
                                             ";VideoMemory=" + videoAdapterInfo.VideoMemory +
                                             ";WpfRenderingTier=" + videoAdapterInfo.WpfRenderingTier;
        }

        public async Task RegisterSystemUtilization(double networkBandwidthMBytesPerSec, long networkLatencyRttMs)
        {
            var data = new Dictionary<string, object>
            {
                {"memoryFreeMb", 0},
                {"memoryUsedMb", 0},
                {"totalCpuUtilization", 0},
                {"appCpuUtilization", 0},
                {"networkBandwidthMbytesPerSec", networkBandwidthMBytesPerSec},
                {"networkLatencyRttMs", networkLatencyRttMs}
            };

            await PublishEventAndRegisterTask("system-utilization", data);
        }

        #endregion

        public async Task RegisterUserProxy(ProxySettings proxySettings, ICertificateInfo certificate)
        {
            // The try also covers building UserProxyEvent. Failures in the send itself are already
            // logged and turned into false inside PublishEvent. The exception is not passed to the
            // log here.
            try
            {
                var eventData = new UserProxyEvent(proxySettings, certificate);
                await PublishEvent(eventData);
            }
            catch (Exception)
            {
                Log.WarnFormat("An error occurred when registering MIS event - user proxy");
            }
        }

        public async Task RegisterToolbarLaunchedEvent(TimeSpan toolbarUpdateDuration, TimeSpan userInteractionTime)
        {
            // Startup time is process age minus the time spent waiting on the user. For example, a
            // process started 30 s ago with 12 s of user interaction gives 18 s. Both DateTime.Now
            // and StartTime are local time.
            var toolbarStartupDuration = DateTime.Now - Process.GetCurrentProcess().StartTime - userInteractionTime;
            var data = new Dictionary<string, object>
            {
                {"updateTimeMs", (long)toolbarUpdateDuration.TotalMilliseconds},
                {"startupTimeMs", (long)toolbarStartupDuration.TotalMilliseconds },
                {"details", _versionProvider.Version}
            };
            // The launch-app event for the toolbar itself is sent and awaited first, so load-event
            // is scheduled only after that send finishes.
            await RegisterAppLaunched(new MISAppLaunchEvent("LanriTia NG", "TBNG", String.Empty,
                LaunchReferrer.Toolbar, null, toolbarStartupDuration, TimeSpan.Zero, toolbarUpdateDuration, string.Empty,
                string.Empty));

            await PublishEventAndRegisterTask("load-event", data);
        }

        public async Task RegisterLoginEvent(LoginType loginType, LoginResult loginResult, WebSsoConnectionType? connectionType, IdentityProviderType? identityProviderType)
        {
            var data = new Dictionary<string, object>
            {
                { "loginType", loginType.ToWireFormat() },
                {"loginResult", loginResult.ToWireFormat() }
            };
            // Optional keys are added only when a value is present, so the server may receive
            // payloads with or without "details" and "idp".
            if (connectionType.HasValue)
            {
                data.Add("details", connectionType.Value.ToWireFormat());
            }
            if (identityProviderType.HasValue)
            {
                data.Add("idp", identityProviderType.Value.ToWireFormat());
            }
            await PublishEventAndRegisterTask("login-event", data);
        }

        public async Task RegisterSendLogs(IEnumerable<string> appNames)
        {
            // ToArray copies the sequence now, so the later thread-pool serialization sees a fixed
            // list. A null appNames throws ArgumentNullException here.
            var data = new Dictionary<string, object>
            {
                {"appNames", appNames.ToArray()}
            };

            await PublishEventAndRegisterTask("send-logs", data);
        }

        public async Task RegisterSearchEvent(string queryString, SearchReferrer referrer)
        {
            var data = new Dictionary<string, object>
            {
                {"searchQuery", queryString},
                {"referrer", referrer.ToWireFormat()}
            };
            await PublishEventAndRegisterTask("search-event", data);
        }

        public async Task RegisterToolbarWindowStateEvent(ToolbarWindowState state)
        {
            var data = new Dictionary<string, object>
            {
                {"result", state.ToWireFormat()}
            };
            await PublishEventAndRegisterTask("toolbar-state", data);
        }

        /// <summary>
        /// The returned task yields true only when the server answered with a success status.
        /// </summary>
        public Task<bool> RegisterToolbarClosed(long upTimeMs, ShutdownReason shutdownReason, bool gracefully = true)
        {
            var closeEvent = new CloseEvent(upTimeMs, shutdownReason, gracefully);
            return PublishEvent(closeEvent);
        }

        /// <summary>
        /// Reports a close from an earlier run under that run's session id, using a one-off client
        /// created with that sessionId. The client is disposed only after the send completes, because the
        /// publish is awaited inside the using block.
        /// </summary>
        public async Task RegisterPreviousToolbarClosed(Guid sessionId, ShutdownReason shutdownReason, bool gracefully, DateTime closeDate, long upTimeMs = 0L)
        {
            // Same request options as the shared client, except for the explicit session id.
            using (var httpClient = _httpClientFactory.Create(
                                                                keepAlive: RequestOption.DisableKeepAlive,
                                                               requestTimeout : RequestOption.TimeoutIs10Sec,
                                                               retryOnFail : RequestOption.DisableRetry,
                                                            overrideCookieContainer : null,
                                                            sessionId : sessionId.ToString()))
            {
                var closeEvent = new CloseEvent(upTimeMs, shutdownReason, gracefully, closeDate);
                await PublishEvent(closeEvent, httpClient);
            }
        }

        public async Task RegisterInactivityEvent(string appName, InactivityEventType eventType)
        {
            var data = new Dictionary<string, object>
            {
                {"appName", appName},
                {"type", eventType.GetEnumDescriptionAttributeValueSafe()}
            };

            await PublishEventAndRegisterTask("inactivity-event", data);
        }

        /// <summary>
        /// ToDictionary makes a new dictionary, so the fields PublishEvent adds do not change the
        /// event's own Data. A duplicate key in Data makes ToDictionary throw.
        /// </summary>
        private Task<bool> PublishEvent(IMisEvent misEvent, IHttpClientFacade httpClientFacade = null)
        {
            return PublishEventAndRegisterTask(misEvent.EventName, misEvent.Data.ToDictionary(x=>x.Key, x=>x.Value), httpClientFacade);
        }

        private Task<bool> PublishEventAndRegisterTask(string eventName, Dictionary<string, object> data, IHttpClientFacade httpClientFacade = null)
        {
            // The returned task is the continuation from RegisterTask, not the scheduled task
            // itself, so it completes only after the task has been removed from _runningTasks.
            return RegisterTask(TaskHelper.ScheduleOnThreadPool(async () => await PublishEvent(eventName, data, httpClientFacade)));
        }

        private async Task<bool> PublishEvent(string eventName, Dictionary<string, object> data,
            IHttpClientFacade clientFacadeOverride = null)
        {
            // These checks throw inside the scheduled task. The exception then reaches callers
            // through t.Result in RegisterTask's continuation, as an AggregateException.
            Argument.RequireNotNullOrEmpty(eventName, nameof(eventName));
            Argument.RequireNotNull(data, nameof(data));

            // With no SAML authentication and no cookie-based fallback client, the event is
            // dropped and false is returned; nothing is queued for later.
            if (CheckSessionInvalidated())
            {
                Log.InfoFormat("Skip publishing MIS event '{0}' because there is no web sso authentication", eventName);
                return false;
            }

            // An override client skips GetHttpClient, but the session check above still applies to
            // it.
            var clientFacade = clientFacadeOverride ?? GetHttpClient(_httpClient);

            try
            {
                // "name", "eventSource", "serverURL" and "clientHostname" always overwrite caller
                // values. A "timestamp" supplied by the caller is kept, and missing ones get
                // current Unix milliseconds. The caller's dictionary is changed in place.
                data["name"] = eventName;
                if (!data.ContainsKey("timestamp"))
                {
                    data["timestamp"] = UnixTimeConverter.GetCurrentUnixTimestampMillis();
                }

                data["eventSource"] = EventSource;
                data["serverURL"] = _toolbarContext.Location.ToolbarServerUri;
                data["clientHostname"] = Environment.MachineName;

               
                var misEventDataJson = await _jsonSerializer.SerializeAsync(data).ConfigureAwait(false);

                
                // Logs the whole payload, including the client IP when it is reported.
                Log.InfoFormat("Sending MIS Event '{0}: {1}", eventName, misEventDataJson);

                // The URI is relative, so the host comes from the client facade that sends it.
                var eventUri = new Uri(MisEventUrl, UriKind.Relative);
                var response = await clientFacade.PutJsonAsync(eventUri, misEventDataJson).ConfigureAwait(false);
                // Non-success statuses fall through to the warning and return false; they are not
                // retried.
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                Log.WarnFormat("Sending MIS Event '{0}' failed with {1} code", eventName, response.StatusCode);
            }
            catch (Exception ex)
            {
                Log.WarnFormat("An error occurred when publishing MIS event {0}", ex, eventName);
            }

            return false;
        }

        /// <summary>
        /// Wraps the task in a continuation that removes it from the set and passes on its result.
        /// A faulted task makes t.Result throw, so the returned task faults too.
        /// </summary>
        private Task<T> RegisterTask<T>(Task<T> task)
        {
            Log.TraceFormat("Registering task {0}", task.Id);

            var returnTask = task.ContinueWith(t =>
            {
                Log.TraceFormat("Task {0} completed with result {1}", t.Id, t.Status);
                _runningTasks.Remove(t);
                return t.Result;
            });

            // The task is added after the continuation is attached. A task that already ran to
            // completion and is still in the set is ignored by GetRunningTasks.
            _runningTasks.Add(task);

            return returnTask;
        }

        /// <summary>
        /// Waits until no unfinished tasks remain, not just the ones seen at the start.
        /// </summary>
        private async Task WhenAllTasksCompleted()
        {
            var tasks = GetRunningTasks();
            if (tasks.Length > 0)
            {
                Log.DebugFormat("Awaiting while MIS service complete all {0} pending tasks: {1}", tasks.Length, string.Join(", ", tasks.Select(t => $"{{{t.Id}, {t.Status}}}")));
                // Sends may be registered while the wait is in progress, so the set is read again
                // after each batch. The loop ends only when a fresh snapshot is empty.
                while (tasks.Length != 0)
                {
                    Log.TraceFormat("Awaiting {0} tasks in MIS service before shutdown", tasks.Length);
                    await TaskHelper.WhenAll(tasks);
                    tasks = GetRunningTasks();
                }

                Log.InfoFormat("MIS service has completed all pending tasks");
            }
        }

        private Task[] GetRunningTasks()
        {
            // Filters on RanToCompletion only, so faulted or canceled tasks still in the set are
            // included in the snapshot.
            return _runningTasks.Where(t => t.Status != TaskStatus.RanToCompletion).ToArray();
        }

        /// <summary>
        /// Returns the host's first IPv4 address, null when the host has none, or an empty string
        /// when the lookup throws.
        /// </summary>
        private string RetrieveLocalIPAddress()
        {
            try
            {
                return Dns.GetHostEntry(Dns.GetHostName()).AddressList
                                              .FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork)
                                              ?.ToString();
            }
            catch (Exception e)
            {
                Log.WarnFormat("An error occurred while retrieving id address", e);
                return string.Empty;
            }
        }

        /// <summary>
        /// The base disposes the fallback client and its event subscription first, then this
        /// class's anchor. Interlocked.Exchange turns repeated Dispose calls into no-ops.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Interlocked.Exchange(ref _anchor, null)?.Dispose();
        }
    }

    /// <summary>
    /// Owns an HTTP client whose fresh cookie container holds the SSO cookie made from a session's
    /// SAML assertion, scoped to baseUrl.
    /// </summary>
    internal class ProlongatedHttpClientContext : IDisposable
    {
        public IHttpClientFacade HttpClientFacade { get; }

        public ProlongatedHttpClientContext(ISession prolongatedSession, IWebSsoCookieAppender webSsoCookieAppender,
            IHttpClientFactory httpClientFactory, Uri baseUrl)
        {
            var cookieContainer = CookieExtensions.CreateContainer();
            webSsoCookieAppender.AddSsoCookie(prolongatedSession.SamlAssertion.ToPlainString(), baseUrl, cookieContainer);

            HttpClientFacade = httpClientFactory.Create(
                baseUrl,
                keepAlive: RequestOption.DisableKeepAlive,
                requestTimeout: RequestOption.TimeoutIs10Sec,
                retryOnFail: RequestOption.DisableRetry,
                overrideCookieContainer: cookieContainer);
        }

        public void Dispose()
        {
            HttpClientFacade?.Dispose();
        }
    }

    /// <summary>
    /// Lets subclasses keep sending with the credentials of an invalidated session until that
    /// session expires. Subclasses must supply ClientUri and choose clients through
    /// CheckSessionInvalidated and GetHttpClient.
    /// </summary>
    public abstract class ProlongatedSessionServiceClientBase : IDisposable
    {
        private ProlongatedHttpClientContext _prolongatedHttpClientContext;

        protected readonly IWebSsoCookieAppender _webSsoCookieAppender;
        protected readonly IHttpClientFactory _httpClientFactory;
        protected readonly IToolbarContext _toolbarContext;

        /// <summary>
        /// Undoes the SessionInvalidated subscription made in the constructor.
        /// </summary>
        private IDisposable _anchor;

        protected abstract Uri ClientUri { get; }

        public ProlongatedSessionServiceClientBase(IWebSsoCookieAppender webSsoCookieAppender, IHttpClientFactory httpClientFactory,
            IToolbarContext toolbarContext)
        {
            Argument.RequireNotNull(httpClientFactory, nameof(httpClientFactory));
            Argument.RequireNotNull(toolbarContext, nameof(toolbarContext));
            Argument.RequireNotNull(webSsoCookieAppender, nameof(webSsoCookieAppender));

            _webSsoCookieAppender = webSsoCookieAppender;
            _httpClientFactory = httpClientFactory;
            _toolbarContext = toolbarContext;

            toolbarContext.SessionInvalidated += OnSessionInvalidated;
            _anchor = new ActionDisposable(() => toolbarContext.SessionInvalidated -= OnSessionInvalidated);
        }

        /// <summary>
        /// Returns without action when there is no ClientUri or the session has already expired.
        /// Otherwise it stores a cookie-based client and schedules its disposal at the expiry time.
        /// For example, an expiry 20 minutes away keeps the client for 20 minutes.
        /// </summary>
        protected void OnSessionInvalidated(ISession invalidatedSession, RegisterAsyncOperation arg2)
        {
            if (ClientUri == null)
            {
                return;
            }

            var timeLeft = invalidatedSession.ExpiryDateUtc - DateTimeOffset.UtcNow;
            if (timeLeft < TimeSpan.Zero)
            {
                return;
            }

            _prolongatedHttpClientContext = new ProlongatedHttpClientContext(
                invalidatedSession,
                _webSsoCookieAppender,
                _httpClientFactory,
                ClientUri);

            // The continuation is not awaited. It disposes whatever context is stored when the
            // delay ends and clears the field, after which CheckSessionInvalidated reports true
            // again until SAML authentication returns.
            Task
                .Delay(timeLeft)
                .ContinueWithOnThreadPool(_ =>
                {
                    Interlocked.Exchange(ref _prolongatedHttpClientContext, null)?.Dispose();
                });
        }

        /// <summary>
        /// True only when both the live SAML authentication and the fallback client are missing;
        /// PublishEvent then skips the send.
        /// </summary>
        protected bool CheckSessionInvalidated()
        {
            return !_toolbarContext.AuthenticatedWithSaml && _prolongatedHttpClientContext == null;
        }

        /// <summary>
        /// The fallback client is used only while SAML authentication is absent. Once it is back,
        /// the default lazy client is returned even if the fallback still exists.
        /// </summary>
        protected IHttpClientFacade GetHttpClient(Lazy<IHttpClientFacade> defaultClientFacade)
        {
            if (!_toolbarContext.AuthenticatedWithSaml && _prolongatedHttpClientContext != null)
            {
                return _prolongatedHttpClientContext.HttpClientFacade;
            }

            return defaultClientFacade.Value;
        }

        /// <summary>
        /// Virtual, so that subclasses run this first and then release their own resources, as
        /// MISServiceClient does.
        /// </summary>
        public virtual void Dispose()
        {
            Interlocked.Exchange(ref _prolongatedHttpClientContext, null)?.Dispose();
            Interlocked.Exchange(ref _anchor, null)?.Dispose();
        }
    }
}
