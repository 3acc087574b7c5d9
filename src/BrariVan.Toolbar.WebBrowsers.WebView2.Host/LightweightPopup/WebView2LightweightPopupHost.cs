/*
 * Tracks lightweight popup windows by browser id and routes window commands from the browser
 * service to them. OpenPopup registers a LightweightPopupBrowser for the popup id. When the
 * WebView2 service knows the parent browser, it also ties the popup's lifetime to the parent's
 * OnClosed event. The adapter methods go through PerformAction, which finds the window in
 * _lightweightBrowsers and runs the command on the thread pool. Each call therefore returns before
 * its command runs, and separate calls may run in any order or together.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using BrariVan.Toolbar.WebBrowsers.LightweightPopup;
using GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.LightweightPopup
{
    internal sealed class WebView2LightweightPopupHost : ILightweightBrowserAdapter, IWebWindowAdapter
    {
        private static readonly ILog Log = LogManager.GetLogger<WebView2LightweightPopupHost>();

        private readonly IWebBrowserService _webBrowserService;
        /// <summary>
        /// Resolved on the first OpenPopupInternal; a null value only skips linking the popup to
        /// its parent.
        /// </summary>
        private readonly Lazy<WebView2WebBrowserService> _webView2BrowserService;
        /// <summary>
        /// Open popup windows keyed by popup browser id; an entry lives from OpenPopupInternal
        /// until a close path or the parent's closing removes it.
        /// </summary>
        private readonly ConcurrentDictionary<int, ILightweightPopupWindow> _lightweightBrowsers =
            new ConcurrentDictionary<int, ILightweightPopupWindow>();
        /// <summary>
        /// Pending load tasks keyed by popup browser id; whichever caller removes an entry first
        /// completes it, and later callers find nothing.
        /// </summary>
        private readonly ConcurrentDictionary<int, TaskCompletionSource<object>> _browserPanelsLoadingTasks =
            new ConcurrentDictionary<int, TaskCompletionSource<object>>();

        public WebView2LightweightPopupHost(IWebBrowserService webBrowserService, Lazy<WebView2WebBrowserService> webView2BrowserService)
        {
            _webBrowserService = webBrowserService;
            _webView2BrowserService = webView2BrowserService;
        }


        public void OpenPopup(OpenPopupRequestDto openPopupRequestDto)
        {
            // Starts the open without waiting; the returned task goes to TaskHelper.IgnoreAwait
            // with a log message naming the popup id.
            TaskHelper.IgnoreAwait(
                OpenPopupInternal(openPopupRequestDto),
                Log,
                "Exception in OpenPopup for browser {0}",
                openPopupRequestDto.PopupBrowserId);
        }

        internal Task OpenPopupInternal(OpenPopupRequestDto dto)
        {
            Log.Info($"OpenPopup browserId={dto.PopupBrowserId} parentId={dto.ParentBrowserId} hwnd={dto.PopupHwnd}");

            var tcs = new TaskCompletionSource<object>();
            _browserPanelsLoadingTasks[dto.PopupBrowserId] = tcs;

            var browser = new LightweightPopupBrowser(dto, this, Task.CompletedTask, dto.PopupHwnd);
            _lightweightBrowsers[dto.PopupBrowserId] = browser;

            // Removes and completes the entry just added, so the returned task finishes right
            // after registration instead of waiting for MarkAsLoaded.
            if (_browserPanelsLoadingTasks.TryRemove(dto.PopupBrowserId, out var removedTcs))
            {
                // Completing on the thread pool keeps continuations of the task from running
                // inline on the caller's thread.
                Task.Run(() => removedTcs.TrySetResult(null));
            }

            var webView2Service = _webView2BrowserService.Value;
            if (webView2Service != null)
            {
                var parentBrowser = webView2Service.GetBrowser(dto.ParentBrowserId);
                if (parentBrowser != null)
                {
                    var popupId = dto.PopupBrowserId;

                    // Unsubscribes itself first, so the closed parent keeps no reference back to
                    // this host.
                    void OnParentClosed(WebView2Browser _)
                    {
                        parentBrowser.OnClosed -= OnParentClosed;
                        // If the popup already closed, b is null and Close is skipped, but
                        // CloseWebBrowser is still called for the id.
                        _lightweightBrowsers.TryRemove(popupId, out var b);
                        b?.Close();
                        _webBrowserService.CloseWebBrowser(popupId);
                    }

                    // With no parent found, nothing is subscribed and the popup stays open until
                    // it is closed directly.
                    parentBrowser.OnClosed += OnParentClosed;
                }
            }

            return tcs.Task;
        }

        public void ChangeTitle(int browserId, string title)
            => PerformAction(browserId, w => w.ChangeTitle(title), nameof(ChangeTitle));

        public void Resize(int browserId, int width, int height)
            => PerformAction(browserId, w => w.Resize(width, height), nameof(Resize));

        public void LoadStatusChanged(int browserId, WebBrowserLoadStatusChangedDto loadStatus)
            => PerformAction(browserId, w => w.OnloadStatusChanged(loadStatus), nameof(LoadStatusChanged));

        public void ApplyWindowAction(int browserId, WebBrowserWindowAction windowAction)
            => PerformAction(browserId, w => w.ApplyWindowAction(windowAction), nameof(ApplyWindowAction));

        public void ChangeFlashing(int browserId, WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor)
            => PerformAction(browserId, w => w.ChangeFlashing(windowFlashingDescriptor), nameof(ChangeFlashing));

        public void SetBadge(int browserId, BrowserBadgeDto badge)
            => PerformAction(browserId, w => w.ChangeBadge(badge), nameof(SetBadge));

        /// <summary>
        /// The window lookup only gates the call; the action ignores the window and asks the
        /// browser service for the default layout, passing true.
        /// </summary>
        public void MarkAsLoaded(int browserId)
        {
            Log.Info($"Browser {browserId} marked as loaded. Sending default layout message");
            PerformAction(browserId, _ => _webBrowserService.SetDefaultLayout(browserId, true), "MarkAsLoaded");

            // Completes the pending load task if it is still there; a repeated MarkAsLoaded finds
            // no entry.
            if (_browserPanelsLoadingTasks.TryRemove(browserId, out var tcs))
            {
                Task.Run(() => tcs.TrySetResult(null));
                Log.Info($"Browser panel loading task for browser {browserId} completed");
            }
        }

        /// <summary>
        /// Close requested from the view: drops the entry and has the browser service close the
        /// browser, without calling the window's own Close.
        /// </summary>
        void ILightweightBrowserAdapter.Close(int browserId)
        {
            Log.Info($"[View] Close popup browser {browserId}");
            PerformAction(browserId, _ =>
            {
                // Removal happens inside the queued action, so commands issued before it runs
                // still find the window.
                _lightweightBrowsers.TryRemove(browserId, out _);
                _webBrowserService.CloseWebBrowser(browserId);
            }, "Close");
        }

        /// <summary>
        /// Close requested by the host: also closes the window itself before the browser service
        /// closes the browser.
        /// </summary>
        void IWebWindowAdapter.Close(int browserId)
        {
            Log.Info($"[Host] Close popup browser {browserId}");
            PerformAction(browserId, window =>
            {
                _lightweightBrowsers.TryRemove(browserId, out _);
                window.Close();
                _webBrowserService.CloseWebBrowser(browserId);
            }, "Close");
        }

        public void Reload(int browserId)
        {
            Log.Info($"Reload popup browser {browserId}. Sending reload message");
            PerformAction(browserId, _ => _webBrowserService.ReloadPage(browserId), nameof(Reload));
        }

        public void OpenSupportContacts(int browserId)
        {
            Log.Info($"OpenSupportContacts request for popup browser {browserId}");
            PerformAction(
                browserId,
                _ => _webBrowserService.OpenSupportContacts(browserId),
                nameof(OpenSupportContacts));
        }

        /// <summary>
        /// The lookup happens at call time, so a queued action still runs if the window is removed
        /// meanwhile; exceptions are logged with actionName and the id.
        /// </summary>
        private void PerformAction(int browserId, Action<ILightweightPopupWindow> action, string actionName)
        {
            if (_lightweightBrowsers.TryGetValue(browserId, out var window))
            {
                TaskHelper.IgnoreAwait(
                    Task.Run(() =>
                    {
                        try
                        {
                            action(window);
                        }
                        catch (Exception ex)
                        {
                            Log.Error($"{actionName} failed for popup browser {browserId}", ex);
                        }
                    }),
                    Log,
                    $"Error during call of {actionName}");
            }
            else
            {
                Log.Warn($"{actionName}: popup browser {browserId} not found");
            }
        }

        /// <summary>
        /// Only logs; tab status colours have no effect on these popups.
        /// </summary>
        public void SetTabStatusColor(int browserId, TabStatusColor tabStatusColor)
        {
            Log.Info($"{nameof(TabStatusColor)} api is not supported in WebView2 lightweight popup (browser id: {browserId}).");
        }
    }
}
