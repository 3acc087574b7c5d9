/*
 * Sits between a popup browser window and its view. Calls that carry window changes (title, size,
 * close, window action, flashing, load status, badge) store their value in a ReplayEvent, and the
 * matching public event forwards its add and remove to that ReplayEvent's ValueChanged. Calls
 * coming from the view (loaded, close, reload, support contacts) go to the browser adapter with
 * this popup's id. The request supplies the id, icon, maximized flag, window handle and default
 * title. The parent window's screen working area is measured once, in device-independent units,
 * and is later used to center popups.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.Foundation.Events;
using BrariVan.Toolbar.Foundation.Native;
using Common.Logging;
using BrariVan.Toolbar.WebBrowsers.Contracts;
using GarlaTro.UI.Utility;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup
{
    public class LightweightPopupBrowser : ILightweightPopupBrowser, ILightweightPopupWindow
    {
        /// <summary>
        /// Source of the id, handle, icon and maximized flag; it is read on demand and never
        /// changed here.
        /// </summary>
        private readonly OpenPopupRequestDto _request;
        /// <summary>
        /// Working area of the parent window's screen in 96-per-inch units, fixed at construction.
        /// </summary>
        private readonly Rect _screenWorkingArea;
        private readonly ILightweightBrowserAdapter _lightweightBrowserAdapter;

        /// <summary>
        /// Each setter method below stores its value in one of these fields, and each public event
        /// passes its subscribers to that field's ValueChanged.
        /// </summary>
        private readonly ReplayEvent<string> _changeTitleReplayEvent = new ReplayEvent<string>();
        private readonly ReplayEvent<Size> _changeSizeReplayEvent = new ReplayEvent<Size>();
        private readonly ReplayEvent<bool> _closeReplayEvent = new ReplayEvent<bool>();
        private readonly ReplayEvent<WebBrowserWindowAction> _applyWindowActionReplayEvent = new ReplayEvent<WebBrowserWindowAction>();
        private readonly ReplayEvent<WebBrowserWindowFlashingDescriptorDto> _changeFlashingReplayEvent = new ReplayEvent<WebBrowserWindowFlashingDescriptorDto>();
        private readonly ReplayEvent<WebBrowserLoadStatusChangedDto> _loadStatusChangedReplayEvent = new ReplayEvent<WebBrowserLoadStatusChangedDto>();
        private readonly ReplayEvent<BrowserBadgeDto> _changeBadgeReplayEvent = new ReplayEvent<BrowserBadgeDto>();        

        public LightweightPopupBrowser(OpenPopupRequestDto request, ILightweightBrowserAdapter lightweightBrowserAdapter, Task loadingTask, IntPtr parentWindowHwnd)
        {
            _lightweightBrowserAdapter = lightweightBrowserAdapter;
            _request = request;

            // Seeds the title with the request's default title before any ChangeTitle call.
            _changeTitleReplayEvent.SetValue(request.DefaultTitle);
            _screenWorkingArea = GetScreenRectOfWindow(parentWindowHwnd);

            // Completes with the request's window handle once loadingTask ends in any final state,
            // because ContinueWith is given no continuation options.
            PopupHwnd = loadingTask.ContinueWith(t => _request.PopupHwnd);
        }

        #region ILightweightPopupParentProcessView        
        public bool BrowserWindowIsMaximized => _request.Maximized;

        public byte[] Icon => _request.Icon;

        public int PopupBrowserId => _request.PopupBrowserId;

        /// <summary>
        /// Queries the popup window's rectangle on every read, so the size follows the window as it
        /// is at that moment.
        /// </summary>
        public Size BrowserWindowContentSize
        {
            get
            {
                var rect = default(GarlaTro.UI.WinAPI.RECT);
                WindowsAPI.GetWindowRect(_request.PopupHwnd, ref rect);
                return new Size(rect.Width, rect.Height);
            }
        }

        public Task<IntPtr> PopupHwnd { get; }

        public void ChangeTitle(string title)
        {
            // A null title is stored as an empty string.
            _changeTitleReplayEvent.SetValue(title ?? string.Empty);
        }

        /// <summary>
        /// Centers the popup in the working area, then clamps top and left so an oversized popup
        /// starts at the area's corner. For example, area 0,0 1920x1040 and popup 800x600 give left
        /// 560 and top 220, while a 2000-wide popup gives left -40, which is clamped to 0. Bottom
        /// and right are not clamped.
        /// </summary>
        public Point GetLocationForPopup(Size popupSize)
        {
            var top = _screenWorkingArea.Top + (_screenWorkingArea.Height - popupSize.Height) / 2;
            var left = _screenWorkingArea.Left + (_screenWorkingArea.Width - popupSize.Width) / 2;

            if (top < _screenWorkingArea.Top)
            {
                top = _screenWorkingArea.Top;
            }

            if (left < _screenWorkingArea.Left)
            {
                left = _screenWorkingArea.Left;
            }

            return new Point(left, top);
        }

        public event Action<string> ChangeTitleRequired
        {
            add => _changeTitleReplayEvent.ValueChanged += value;
            remove => _changeTitleReplayEvent.ValueChanged -= value;
        }

        public void Resize(int width, int height)
        {
            _changeSizeReplayEvent.SetValue(new Size(width, height));
        }

        public event Action<Size> ChangeSizeRequired
        {
            add => _changeSizeReplayEvent.ValueChanged += value;
            remove => _changeSizeReplayEvent.ValueChanged -= value;
        }

        /// <summary>
        /// Window-side close: it only raises CloseRequired with true and does not call the adapter,
        /// unlike ILightweightPopupBrowser.Close below.
        /// </summary>
        void ILightweightPopupWindow.Close()
        {
            _closeReplayEvent.SetValue(true);
        }

        #endregion ILightweightPopupParentProcessView

        #region ILightweightPopupCommands        
        /// <summary>
        /// This command and the ones below pass this popup's id to the adapter.
        /// </summary>
        public void MarkAsLoaded()
        {
            _lightweightBrowserAdapter.MarkAsLoaded(_request.PopupBrowserId);
        }

        void ILightweightPopupBrowser.Close()
        {
            _lightweightBrowserAdapter.Close(_request.PopupBrowserId);
        }

        void ILightweightPopupBrowser.Reload()
        {
            _lightweightBrowserAdapter.Reload(_request.PopupBrowserId);
        }

        void ILightweightPopupBrowser.OpenSupportContacts()
        {
            _lightweightBrowserAdapter.OpenSupportContacts(_request.PopupBrowserId);
        }

        public event Action<bool> CloseRequired
        {
            add => _closeReplayEvent.ValueChanged += value;
            remove => _closeReplayEvent.ValueChanged -= value;
        }

        public void ApplyWindowAction(WebBrowserWindowAction windowAction)
        {
            _applyWindowActionReplayEvent.SetValue(windowAction);
        }
        public event Action<WebBrowserWindowAction> ApplyWindowActionRequired
        {
            add => _applyWindowActionReplayEvent.ValueChanged += value;
            remove => _applyWindowActionReplayEvent.ValueChanged -= value;
        }

        public void ChangeFlashing(WebBrowserWindowFlashingDescriptorDto windowFlashingDescriptor)
        {
            _changeFlashingReplayEvent.SetValue(windowFlashingDescriptor);
        }

        public void OnloadStatusChanged(WebBrowserLoadStatusChangedDto loadStatusChangedDescriptor)
        {            
            _loadStatusChangedReplayEvent.SetValue(loadStatusChangedDescriptor);
        }

        public void ChangeBadge(BrowserBadgeDto badge)
        {
            _changeBadgeReplayEvent.SetValue(badge);
        }

        public event Action<WebBrowserLoadStatusChangedDto> LoadStatusChanged
        {
            add => _loadStatusChangedReplayEvent.ValueChanged += value;
            remove => _loadStatusChangedReplayEvent.ValueChanged -= value;
        }

        public event Action<WebBrowserWindowFlashingDescriptorDto> ChangeFlashingRequired
        {
            add => _changeFlashingReplayEvent.ValueChanged += value;
            remove => _changeFlashingReplayEvent.ValueChanged -= value;
        }

        public event Action<BrowserBadgeDto> ChangeBadgeRequired
        {
            add => _changeBadgeReplayEvent.ValueChanged += value;
            remove => _changeBadgeReplayEvent.ValueChanged -= value;
        }
        #endregion ILightweightPopupCommands

        #region Utility

        /// <summary>
        /// Converts the working area from pixels to WPF units by scaling each axis by 96 over the
        /// window's DPI. For example, a 2880-pixel width at 144 DPI becomes 2880 * 96 / 144 = 1920.
        /// The Graphics object is disposed once the DPI has been read.
        /// </summary>
        private static Rect GetScreenRectOfWindow(IntPtr hwnd)
        {
            var workingArea = System.Windows.Forms.Screen.FromHandle(hwnd).WorkingArea;
            using (var graphics = System.Drawing.Graphics.FromHwnd(hwnd))
            {
                return new Rect(workingArea.Left * 96d / graphics.DpiX, workingArea.Top * 96d / graphics.DpiY,
                                workingArea.Width * 96d / graphics.DpiX, workingArea.Height * 96d / graphics.DpiY);
            }
        }

        #endregion Utility
    }
}
