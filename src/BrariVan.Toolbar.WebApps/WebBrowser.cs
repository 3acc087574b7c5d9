/*
 * Represents one browser hosted by an IWebBrowserHost, keyed by the Id and window handle given at
 * construction. The host pushes notifications in through the IWebBrowserEventsConsumer and public
 * On methods. These are stored in ReplayEvent fields, Rx ReplaySubjects or plain events, and are
 * passed on to subscribers. Commands go the other way to the host, tagged with this Id. Menu
 * changes are queued into one task chain that waits for SetMenuHandler, and dialogs run on the
 * thread pool. ForceClose tears down both paths before firing Closed.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Common.Logging;
using JetBrains.Annotations;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Events;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.WebApps
{
    internal sealed class WebBrowser : IWebBrowser, IWebBrowserEventsConsumer
    {
        /// <summary>
        /// ReplaySubject keeps only this many items. A subscriber that joins after 15 registered
        /// events receives events 6 to 15 and then new ones.
        /// </summary>
        private const int EventsBufferSize = 10;
        private static readonly ILog Log = LogManager.GetLogger<WebBrowser>();

        private readonly IWebBrowserHost _webBrowserHostService;
        /// <summary>
        /// Queued menu work on the thread pool reads this without a lock, hence volatile. Once
        /// ForceClose sets it, menu steps that have not yet run skip their handler call.
        /// </summary>
        private volatile bool _closingEventually;
        /// <summary>
        /// Tail of the menu task chain, replaced under _syncMenuActions by each menu call. Every
        /// step awaits the previous one and returns the handler. So menu changes apply in call
        /// order, and none runs before SetMenuHandler completes _menuHandlerWaiter.
        /// </summary>
        private Task<IWebBrowserApplicationMenuHandler> _menuChangeTask;

        private IWebBrowserDialogHandler _dialogHandler;
        private readonly object _syncDialogHandler = new object();
        private readonly object _syncMenuActions = new object();
        /// <summary>
        /// Completed by the first SetMenuHandler call or cancelled by ForceClose, whichever comes
        /// first. After cancellation, each queued menu step rethrows on its await and ends
        /// cancelled without touching a handler.
        /// </summary>
        private readonly TaskCompletionSource<IWebBrowserApplicationMenuHandler> _menuHandlerWaiter = new TaskCompletionSource<IWebBrowserApplicationMenuHandler>();

        /// <summary>
        /// Starts with an empty handler so OnWindowAction can invoke it without a null check.
        /// ConnectivityChecked uses the same pattern.
        /// </summary>
        public event Action<WebBrowserWindowAction> WindowActionRequested = _ => { };

        private readonly OneShotEvent _closed = new OneShotEvent();

        private readonly ReplaySubject<WebBrowserMisEventDto> _registeredMisEvents = new ReplaySubject<WebBrowserMisEventDto>(EventsBufferSize);
        private readonly ReplaySubject<string> _registeredAnalyticEvents = new ReplaySubject<string>(EventsBufferSize);
        
        /// <summary>
        /// Backs Embedded and completes on the first Embed call. Later calls change nothing because
        /// TrySetResult is used.
        /// </summary>
        private readonly TaskCompletionSource<Unit> _embeddedCompletionSource = new TaskCompletionSource<Unit>();

        private readonly ReplayEvent<string> _changeTitle = new ReplayEvent<string>();
        private readonly ReplayEvent<WebBrowserLoadStatusChangedDto> _loadStatusChanged = new ReplayEvent<WebBrowserLoadStatusChangedDto>();
        private readonly ReplayEvent<BrowserSize> _changeSize = new ReplayEvent<BrowserSize>();
        private readonly ReplayEvent<WebBrowserWindowFlashingDescriptorDto> _changeFlashing = new ReplayEvent<WebBrowserWindowFlashingDescriptorDto>();

        public event Action<ConnectivityCheckResultDto> ConnectivityChecked = _ => { };

        private readonly ReplayEvent<BrowserBadgeDto> _setBadgeRequest = new ReplayEvent<BrowserBadgeDto>();
        private readonly ReplayEvent<TabStatusColor> _setTabStatusColorRequest = new ReplayEvent<TabStatusColor>();

        public WebBrowser(IWebBrowserHost webBrowserHostService, WebBrowserDto webBrowserDto)
        {
            Id = webBrowserDto.Id;
            Hwnd = webBrowserDto.Hwnd;
            _webBrowserHostService = webBrowserHostService;
            _menuChangeTask = _menuHandlerWaiter.Task;
        }

        public Task Embedded => _embeddedCompletionSource.Task;

        void IWebBrowserEventsConsumer.OnChangeTitle(string title)
        {
            _changeTitle.SetValue(title);
        }

        void IWebBrowserEventsConsumer.OnChangeFlashing(WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor)
        {
            _changeFlashing.SetValue(windowFlashingDescriptor);
        }

        void IWebBrowserEventsConsumer.OnResize(int width, int height)
        {
            _changeSize.SetValue(new BrowserSize(width, height));
        }

        public event Action<int> ZoomScaleUpdated;

        public void Embed()
        {
            _embeddedCompletionSource.TrySetResult(Unit.Default);
        }

        void IWebBrowserEventsConsumer.OnSetZoom(int scale)
        {
            ZoomScaleUpdated?.Invoke(scale);
        }

        public void OnRendererCrashed(WebBrowserRendererCrashInfoDto crashInfoDto)
        {
            _webBrowserHostService.OnRendererCrashed(Id, crashInfoDto);
            Log.InfoFormat($"Browser {Id} {nameof(OnRendererCrashed)}, on load '{crashInfoDto.FailedUrl}' with reason: {crashInfoDto.Reason}");
        }

        public void OnLoadStatusChanged(WebBrowserLoadStatusChangedDto loadStatusChangedDescription)
        {
            _loadStatusChanged.SetValue(loadStatusChangedDescription);
            Log.InfoFormat($"Browser {Id} {nameof(OnLoadStatusChanged)}");
        }

        public void OnConnectivityChecked(ConnectivityCheckResultDto connectivityCheckResult)
        {
            ConnectivityChecked(connectivityCheckResult);
        }

        void IWebBrowserEventsConsumer.OnWindowAction(WebBrowserWindowAction windowAction)
        {
            WindowActionRequested(windowAction);
        }

        /// <summary>
        /// Can be reached more than once, from the host and from ForceClose's finally block. The
        /// WasFired check skips the logging context on repeat calls. Only the call for which
        /// TryFire returns true logs the close, completes RegisteredMisEvents for its subscribers
        /// and disposes that subject; other calls fall through to the debug message.
        /// RegisterMisEvent must not be used after this.
        /// </summary>
        void IWebBrowserEventsConsumer.OnClosed()
        {
            if (!_closed.WasFired)
            {
                using (LogContextExtensions.CreateCorrelationIdContext($"OnClosed web browser - {Id}"))
                {
                    if (_closed.TryFire())
                    {
                        Log.InfoFormat("Browser {0} Closed", Id);
                        _registeredMisEvents.OnCompleted();
                        _registeredMisEvents.Dispose();
                        return;
                    }
                }
            }

            Log.DebugFormat("Browser {0} OnClosed called when browser already closed", Id);
        }

        /// <summary>
        /// Copies the handler under the lock and works with the copy, so a concurrent
        /// SetDialogHandler or ForceClose does not affect a dialog already started. Returns false
        /// only when no handler is set. Otherwise it returns true at once while the dialog runs on
        /// the thread pool.
        /// </summary>
        public bool TryShowDialog(WebBrowserDialogDescriptorDto dialogDescriptor)
        {
            IWebBrowserDialogHandler dialogHandler;
            lock (_syncDialogHandler)
            {
                dialogHandler = _dialogHandler;
            }

            if (dialogHandler == null)
            {
                return false;
            }

            Task showDialogTask = TaskHelper.ScheduleOnThreadPool(async () =>
            {
                WebBrowserDialogResultStatus? dialogResult;
                try
                {
                    Log.InfoFormat("Browser {0} showing dialog {1}", Id, dialogDescriptor);

                    dialogResult = await dialogHandler.ShowDialog(dialogDescriptor).ConfigureAwait(false);

                    Log.InfoFormat("Browser {0} dialog {1} closed with result {2}", Id, dialogDescriptor.Id, dialogResult);
                }
                catch (Exception exception)
                {
                    // A failing handler is reported to the host as Cancel, so the host still
                    // receives OnDialogClose for this dialog id.
                    Log.ErrorFormat($"Browser {Id} exception while showing dialog", exception);
                    dialogResult = WebBrowserDialogResultStatus.Cancel;
                }

                // A handler that completes with null leaves the host without any close
                // notification for this dialog.
                if (dialogResult != null)
                {
                    _webBrowserHostService.OnDialogClose(dialogDescriptor.Id, dialogResult.Value);
                }
            });

            TaskHelper.IgnoreAwait(showDialogTask);

            return true;
        }

        /// <summary>
        /// Always returns true because the item is only queued. The lock makes reading and
        /// replacing the chain tail a single step. Two concurrent calls therefore cannot both chain
        /// onto the same predecessor and drop one change.
        /// </summary>
        public bool TryCreateMenuItem(WebBrowserMenuItemCreateMessageDto itemDescriptor)
        {
            lock (_syncMenuActions)
            {
                _menuChangeTask = CreateMenuItemCore(_menuChangeTask, itemDescriptor);
            }
            return true;
        }

        /// <summary>
        /// Shares the one chain with TryCreateMenuItem, so creations and removals keep their
        /// relative order.
        /// </summary>
        public bool TryRemoveMenuItems(WebBrowserMenuItemKeyMessageDto[] items)
        {
            lock (_syncMenuActions)
            {
                _menuChangeTask = RemoveMenuItemsCore(_menuChangeTask, items);
            }
            return true;
        }

        public event Func<AppTagsOperation, AppTags> AppTagsOperationRequest;
        public AppTags InvokeAppTagsOperation(AppTagsOperation appTagsOperation)
        {
            // With no subscriber, or a subscriber that returns null, the result is AppTags.Empty.
            // With several subscribers, C# returns the last one's result.
            return AppTagsOperationRequest?.Invoke(appTagsOperation) ?? AppTags.Empty;
        }

        public event Func<PreferencesOperation, Task<string>> PreferencesOperationRequest;
        public Task<string> InvokePreferencesOperation(PreferencesOperation preferencesOperation)
        {
            // With no subscriber, callers get an already completed task whose result is null,
            // rather than a null task.
            return PreferencesOperationRequest?.Invoke(preferencesOperation) ?? Task.FromResult<string>(null);
        }

        public event Func<LaunchDetailsDto> LaunchAppDetailsRequest;
        public LaunchDetailsDto GetLaunchAppDetails()
        {
            return LaunchAppDetailsRequest?.Invoke();
        }

        public event Func<BrowserBadgeDto> GetBadgeRequest;
        public BrowserBadgeDto GetBadge()
        {
            return GetBadgeRequest?.Invoke();
        }

        /// <summary>
        /// Subscriptions are kept by the _setBadgeRequest ReplayEvent, which OnSetBadge updates.
        /// SetTabStatusColorRequest works the same way.
        /// </summary>
        public event Action<BrowserBadgeDto> SetBadgeRequest
        {
            add => _setBadgeRequest.ValueChanged += value;
            remove => _setBadgeRequest.ValueChanged -= value;
        }
        public void OnSetBadge(BrowserBadgeDto badge)
        {
            _setBadgeRequest.SetValue(badge);
        }

        public event Action<TabStatusColor> SetTabStatusColorRequest
        {
            add => _setTabStatusColorRequest.ValueChanged += value;
            remove => _setTabStatusColorRequest.ValueChanged -= value;
        }

        public void OnSetTabStatusColor(TabStatusColor tabStatusColor)
        {
            _setTabStatusColorRequest.SetValue(tabStatusColor);
        }

        public event Action ReloadApp;
        public void OnReloadApp()
        {
            ReloadApp?.Invoke();
        }

        public void RegisterMisEvent([NotNull] WebBrowserMisEventDto eventData)
        {
            _registeredMisEvents.OnNext(eventData);
        }

        public void RegisterAnalyticEvent([NotNull] string analyticEvent)
        {
            _registeredAnalyticEvents.OnNext(analyticEvent);
        }

        public int Id { get; }

        public IntPtr Hwnd { get; }

        public string HostAddress => _webBrowserHostService.HostAddress;

        public IObservable<WebBrowserMisEventDto> RegisteredMisEvents => _registeredMisEvents;

        public IObservable<string> RegisteredAnalyticEvents => _registeredAnalyticEvents;

        public event Action Closed
        {
            add => _closed.Fired += value;
            remove => _closed.Fired -= value;
        }

        public event Action<string> ChangeTitle
        {
            add => _changeTitle.ValueChanged += value;
            remove => _changeTitle.ValueChanged -= value;
        }

        public event Action<WebBrowserLoadStatusChangedDto> LoadStatusChanged
        {
            add => _loadStatusChanged.ValueChanged += value;
            remove => _loadStatusChanged.ValueChanged -= value;
        }

        public event Action<BrowserSize> ChangeSize
        {
            add => _changeSize.ValueChanged += value;
            remove => _changeSize.ValueChanged -= value;
        }

        public event Action<WebBrowserWindowFlashingDescriptorDto> ChangeFlashing
        {
            add => _changeFlashing.ValueChanged += value;
            remove => _changeFlashing.ValueChanged -= value;
        }

        public async Task ExecuteJavaScript(string javaScript)
        {
            await _webBrowserHostService.ExecuteJavaScript(Id, javaScript).ConfigureAwait(false);
        }

        /// <summary>
        /// Asks the host for a normal close. If that throws, it escalates to ForceClose instead of
        /// letting the exception out. Close does not fire Closed itself; only OnClosed does, which
        /// ForceClose calls.
        /// </summary>
        public async Task Close()
        {
            try
            {
                await _webBrowserHostService.CloseWebBrowser(Id).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while closing browser {0}. Closing it forcibly.", ex, Id);
                await ForceClose().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The order matters, and all of it happens before the host is asked to close. The flag
        /// stops queued menu steps, and cancelling the waiter releases a chain still waiting for a
        /// menu handler. Clearing the dialog handler makes later TryShowDialog calls return false.
        /// Host errors are logged and swallowed, and the finally block fires OnClosed whatever the
        /// host did.
        /// </summary>
        public async Task ForceClose()
        {
            _closingEventually = true;
            _menuHandlerWaiter.TrySetCanceled();
            lock (_syncDialogHandler)
            {
                _dialogHandler = null;
            }

            try
            {
                await _webBrowserHostService.ForceCloseWebBrowser(Id).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception while closing browser {0}", ex, Id);
            }
            finally
            {
                ((IWebBrowserEventsConsumer)this).OnClosed();
            }
        }

        public void SetDialogHandler(IWebBrowserDialogHandler handler)
        {
            lock (_syncDialogHandler)
            {
                _dialogHandler = handler;
            }
        }

        /// <summary>
        /// Only the first handler is used. Later calls, and any call after ForceClose has cancelled
        /// the waiter, are ignored.
        /// </summary>
        public void SetMenuHandler(IWebBrowserApplicationMenuHandler handler)
        {
            _menuHandlerWaiter.TrySetResult(handler);
        }

        public void OnApplicationVersionUpdated()
        {
            _webBrowserHostService.OnApplicationVersionUpdated(Id);
        }

        public override string ToString()
        {
            return $"ID: {Id}, Hwnd: {Hwnd}, Title: {_changeTitle.Value}";
        }

        /// <summary>
        /// Waits for the previous chain step, which yields the menu handler, then runs the creation
        /// on the thread pool wrapped by TaskHelper.LogAndIgnoreExceptions. _closingEventually is
        /// checked inside that work item because ForceClose may run between queuing and execution.
        /// Returning the handler passes it to the next queued step.
        /// </summary>
        private async Task<IWebBrowserApplicationMenuHandler> CreateMenuItemCore(Task<IWebBrowserApplicationMenuHandler> menuChangeTask, WebBrowserMenuItemCreateMessageDto itemDescriptor)
        {
            var menuHandler = await menuChangeTask.ConfigureAwait(false);
            await TaskHelper.LogAndIgnoreExceptions(
                TaskHelper.ScheduleOnThreadPool(() =>
                {
                    if (!_closingEventually)
                    {
                        Log.InfoFormat("Browser {0} is creating menu item {1}", Id, itemDescriptor);
                        menuHandler.CreateMenuItem(itemDescriptor);
                    }
                }),
                Log,
                "Error creating item {0}",
                itemDescriptor).ConfigureAwait(false);
            return menuHandler;
        }

        /// <summary>
        /// Mirrors CreateMenuItemCore for removals. The log line reports only how many items are
        /// removed, not their keys.
        /// </summary>
        private async Task<IWebBrowserApplicationMenuHandler> RemoveMenuItemsCore(Task<IWebBrowserApplicationMenuHandler> menuChangeTask, WebBrowserMenuItemKeyMessageDto[] items)
        {
            var menuHandler = await menuChangeTask.ConfigureAwait(false);
            await TaskHelper.LogAndIgnoreExceptions(
                TaskHelper.ScheduleOnThreadPool(() =>
                {
                    if (!_closingEventually)
                    {
                        Log.InfoFormat("Browser {0} is removing menu item {1}", Id, items.Length);
                        menuHandler.RemoveMenuItems(items);
                    }
                }),
                Log,
                "Error removing items {0}",
                items.Length).ConfigureAwait(false);
            return menuHandler;
        }
    }
}
