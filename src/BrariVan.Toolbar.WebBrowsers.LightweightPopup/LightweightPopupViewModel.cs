/*
 * Drives a popup browser window from the view side. The constructor subscribes to the popup
 * browser's events, sets the icon, queues the first sizing, positioning and activation on the WPF
 * dispatcher, and publishes the browser window handle once it is known. Browser events then update
 * the title, size, window actions, flashing, badge and load status; a failed load becomes a
 * LoadStatusInfo with retry and support callbacks. Closing takes one of two paths, from the view
 * or from the host, and both unsubscribe from the browser, clear the load status and raise
 * ViewClosed.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Events;
using BrariVan.Toolbar.Foundation.Logging;
using BrariVan.Toolbar.Foundation.Native;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup.Helpers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Modularity;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup
{
    internal class LightweightPopupViewModel : BaseBrowserViewModel        
    {
        private readonly ILightweightPopupBrowser _popupBrowser;

        /// <summary>
        /// The loading placeholder is always requested for this panel.
        /// </summary>
        public override bool ShowLoadingPlaceHolder { get; } = true;

        private readonly OneShotEvent _viewClosed = new OneShotEvent();

        /// <summary>
        /// These events start with empty handlers, so raising them needs no null check; this class
        /// never raises them itself.
        /// </summary>
        public override event Action<Action> SessionExpired = _ => { };
        public override event Action SessionRenewing = () => { };

        private readonly ReplayEvent<IntPtr> _browserHandleReplayEvent;
        private readonly ReplayEvent<LoadStatusInfo, ClientReactionStrategies> _loadStatusUpdated;        

        public LightweightPopupViewModel(ILightweightPopupBrowser popupBrowser, IViewController viewController, IUiRepository uiRepository, TaskScheduler uiScheduler)
            : base(viewController, uiRepository, uiScheduler)
        {
            _popupBrowser = popupBrowser;

            _browserHandleReplayEvent = new ReplayEvent<IntPtr>();
            _loadStatusUpdated = new ReplayEvent<LoadStatusInfo, ClientReactionStrategies>();

            SetIcon(popupBrowser.Icon);           

            // Subscribes before the dispatcher work below is queued, so browser requests such as
            // resize or close are handled from construction on.
            SubscribeBrowser();

            // Captured now, before the window may be maximized, so this size can be restored when
            // the window later returns to Normal.
            var initialSize = popupBrowser.BrowserWindowContentSize;

            ViewController.Closed += CloseFromViewRequired;

            var locationComponent = viewController.GetController<ILocationComponentPart>();

            // BeginInvoke queues this work on the dispatcher instead of running it inside the
            // constructor.
            Application
                .Current
                .Dispatcher
                .BeginInvoke(
                    new Action(() =>
                    {
                        if (popupBrowser.BrowserWindowIsMaximized)
                        {
                            Window.WindowState = WindowState.Maximized;

                            // The handler removes itself the first time the window returns to
                            // Normal, so the size and position are restored only once. That
                            // restore is queued on the dispatcher again rather than run inside the
                            // state-change handler.
                            EventHandler onWindowStateChanged = null;
                            onWindowStateChanged = (sender, args) =>
                            {
                                if (Window.WindowState == WindowState.Normal)
                                {
                                    Window.WindowStateChanged -= onWindowStateChanged;
                                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                    {
                                        HandleResizeRequested(initialSize);
                                        locationComponent.Location = popupBrowser.GetLocationForPopup(initialSize);
                                    }));
                                }
                            };
                            Window.WindowStateChanged += onWindowStateChanged;
                        }
                        else
                        {
                            // When the window is not maximized, it is sized to the popup's current
                            // content size.
                            HandleResizeRequested(popupBrowser.BrowserWindowContentSize);
                        }

                        // Runs in both branches, so a maximized popup also gets a centered
                        // location computed from its current size.
                        locationComponent.Location = popupBrowser.GetLocationForPopup(popupBrowser.BrowserWindowContentSize);

                        // Activates the host window after it has been sized and placed.
                        WindowsAPI.SetActiveWindow(Window.Handle);
                    }));

            // When the handle task completes, publishes the handle to BrowserHandleChangedReplay
            // subscribers and gives the browser window keyboard focus.
            _popupBrowser.PopupHwnd.ContinueWith(t =>
            {
                var browserHandle = t.Result;
                _browserHandleReplayEvent.SetValue(browserHandle);
                WindowsAPI.SetFocus(browserHandle);
            });
        }

        /// <summary>
        /// Used as the prefix of the log correlation context in both close paths.
        /// </summary>
        protected override string BrowserName => $"LightweightBrowser({_popupBrowser.PopupBrowserId})";

        public override Task<IntPtr> BrowserHandle => _popupBrowser.PopupHwnd;

        /// <summary>
        /// Popup panels keep no state: GetStateAsync returns an empty state and SetStateAsync
        /// ignores the state it is given.
        /// </summary>
        public override Task<BrowserPanelState> GetStateAsync()
        {
            return Task.FromResult(new BrowserPanelState(string.Empty));
        }

        public override Task SetStateAsync(BrowserPanelState state)
        {
            return TaskHelper.CompletedTask;
        }

        #region IBrowserPanelViewModel

        public override event Action ViewClosed
        {
            add => _viewClosed.Fired += value;
            remove => _viewClosed.Fired -= value;
        }
        public override event Action<IntPtr> BrowserHandleChangedReplay
        {
            add => _browserHandleReplayEvent.ValueChanged += value;
            remove => _browserHandleReplayEvent.ValueChanged -= value;
        }
        public override event Action<LoadStatusInfo, ClientReactionStrategies> LoadStatusUpdated
        {
            add => _loadStatusUpdated.ValueChanged += value;
            remove => _loadStatusUpdated.ValueChanged -= value;
        }       

        public override void OnBrowserPanelLoaded()
        {
            _popupBrowser.MarkAsLoaded();
        }

        #endregion IBrowserPanelViewModel

        #region Subscribing

        private void SubscribeBrowser()
        {
            _popupBrowser.ChangeTitleRequired += SetTitle;
            _popupBrowser.ChangeSizeRequired += HandleResizeRequested;
            _popupBrowser.CloseRequired += CloseFromHostRequired;
            _popupBrowser.ApplyWindowActionRequired += HandleBrowserWindowActionRequested;
            _popupBrowser.ChangeFlashingRequired += OnWindowFlashingChangeRequested;
            _popupBrowser.ChangeBadgeRequired += OnBadgeChangeRequested;
            _popupBrowser.LoadStatusChanged += OnLoadStatusChanged;
        }

        /// <summary>
        /// Must mirror SubscribeBrowser handler by handler; any handler left out here stays
        /// attached to the browser after the view closes.
        /// </summary>
        private void UnsubscribeBrowser()
        {
            _popupBrowser.ChangeTitleRequired -= SetTitle;
            _popupBrowser.ChangeSizeRequired -= HandleResizeRequested;
            _popupBrowser.CloseRequired -= CloseFromHostRequired;
            _popupBrowser.ApplyWindowActionRequired -= HandleBrowserWindowActionRequested;
            _popupBrowser.ChangeFlashingRequired -= OnWindowFlashingChangeRequested;
            _popupBrowser.ChangeBadgeRequired -= OnBadgeChangeRequested;
            _popupBrowser.LoadStatusChanged -= OnLoadStatusChanged;
        }

        #endregion

        #region LoadStatusChanged

        private void OnLoadStatusChanged(WebBrowserLoadStatusChangedDto loadStatusChangedDto)
        {            
            // A successful load publishes the shared success info with default strategies. A
            // failure copies the error fields from the DTO and offers Reload and
            // OpenSupportContacts as the reactions, with the second strategy left null.
            if (loadStatusChangedDto.Successfully)
            {
                _loadStatusUpdated.SetValue(LoadStatusInfo.SuccesStatusInfo, default);
            }
            else
            {
                var loadStatusInfo = new LoadStatusInfo(
                                            appKey: loadStatusChangedDto.AppKey,
                                            initalUrl: loadStatusChangedDto.InitialUrl,
                                            failedUrl: loadStatusChangedDto.FailedUrl,
                                            originalErrorCodeName: loadStatusChangedDto.OriginalErrorCodeName,
                                            originalErrorCode: loadStatusChangedDto.OriginalErrorCode,
                                            errorType: loadStatusChangedDto.ErrorType,
                                            errorDescription: loadStatusChangedDto.ErrorDescription,
                                            appName: loadStatusChangedDto.AppName,
                                            browserType: loadStatusChangedDto.BrowserType,
                                            browserVersion: loadStatusChangedDto.EngineVersion);

                var strategy = new ClientReactionStrategies(refreshRequest: _popupBrowser.Reload, null, openSupportContacts: _popupBrowser.OpenSupportContacts);

                _loadStatusUpdated.SetValue(loadStatusInfo, strategy);
            }
        }

        #endregion LoadStatusChanged

        #region CloseFromViewRequired

        /// <summary>
        /// Runs when the view closes: detaches from the browser, clears the load status, asks the
        /// browser to close, unhooks itself and raises ViewClosed. An InvalidOperationException
        /// from any step is swallowed, and the steps after that step are skipped.
        /// </summary>
        private void CloseFromViewRequired(object sender, EventArgs e)
        {
            try
            {
                using (LogContextExtensions.CreateCorrelationIdContext($"{BrowserName} view request close"))
                {
                    UnsubscribeBrowser();
                    _loadStatusUpdated.Reset();
                    _popupBrowser.Close();                    
                    ViewController.Closed -= CloseFromViewRequired;
                    _viewClosed.TryFire();
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Runs when the browser asks to close. Closed is unhooked first because
        /// ViewController.Close below would otherwise run CloseFromViewRequired, which would send a
        /// close back to the browser and repeat this teardown.
        /// </summary>
        private void CloseFromHostRequired(bool closeRequested)
        {
            using (LogContextExtensions.CreateCorrelationIdContext($"{BrowserName} host request close"))
            {
                ViewController.Closed -= CloseFromViewRequired;

                UnsubscribeBrowser();
                _loadStatusUpdated.Reset();
                ViewController.Close();
                _viewClosed.TryFire();
            }
        }

        #endregion CloseFromViewRequired
    }
}
