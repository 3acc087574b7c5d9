/*
 * Steps a WebView2 control's zoom up or down one preset at a time, resets it to 100%, and can
 * switch these actions off. Each step first re-reads the control's ZoomFactor to find its preset
 * index. The index is static and so shared by all instances, while the enabled flag belongs to
 * each instance.
 */
using System;
using Common.Logging;
using Microsoft.Web.WebView2.Wpf;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.EventHandlers
{
    using WebView2 = Microsoft.Web.WebView2.Wpf.WebView2;
    internal class ZoomHandler : IZoomHandler
    {
        private static readonly ILog Log = LogManager.GetLogger<ZoomHandler>();

        /// <summary>
        /// Index of 100 in ZoomScale.
        /// </summary>
        private const int BaseZoomIdx = 7;

        private bool _zoomEnabled = true;
        private static int _zoomIdx = BaseZoomIdx;

        private static readonly int[] ZoomScale = { 25, 33, 50, 67, 75, 80, 90, 100, 110, 125, 150, 175, 200, 250, 300, 400, 500, 600, 800 };

        private readonly int _baseZoomIdx = BaseZoomIdx;

        /// <summary>
        /// Updates the index only when the rounded zoom matches a preset exactly. For example 1.1
        /// gives 110 and index 8, while 1.15 gives 115, matches nothing, and leaves the previous
        /// index in place.
        /// </summary>
        private void setCurrentZoomIdx(WebView2 webView2Control)
        {
            double curZoom = Math.Round(webView2Control.ZoomFactor * 100);
            for (var i = 0; i < ZoomScale.Length; i++)
            {
                if (ZoomScale[i] == curZoom)
                {
                    _zoomIdx = i;
                    return;
                }
            }
        }

        public void DecreaseZoom(WebView2 webView2Control)
        {
            if (!_zoomEnabled)
            {
                return;
            }
            if (webView2Control == null)
            {
                return;
            }
            Log.Info("Decrease zoom");
            setCurrentZoomIdx(webView2Control);
            // Example: at 100% (index 7) this steps to index 6, which is 90%. At 25% (index 0)
            // nothing changes.
            if (_zoomIdx - 1 >= 0)
            {
                SetZoom(webView2Control, ZoomScale[_zoomIdx -= 1]);
            }
            else
            {
                Log.Info("Min zoom reached");
            }
        }

        public void IncreaseZoom(WebView2 webView2Control)
        {
            if (!_zoomEnabled)
            {
                return;
            }
            if (webView2Control == null)
            {
                return;
            }
            Log.Info("Increase zoom");
            setCurrentZoomIdx(webView2Control);
            // At 800% (index 18) the next index would be past the end, so zoom stays put.
            if (_zoomIdx + 1 < ZoomScale.Length)
            {
                SetZoom(webView2Control, ZoomScale[_zoomIdx += 1]);
            }
            else
            {
                Log.Info("Max zoom reached");
            }
        }

        private void SetZoom(WebView2 webView2Control, int value)
        {
            // Example: 125 becomes a ZoomFactor of 1.25.
            double scale = value / 100.0;
            webView2Control.ZoomFactor = scale;
        }

        public void ResetZoom(WebView2 webView2Control)
        {
            if (!_zoomEnabled)
            {
                return;
            }
            if (webView2Control == null)
            {
                return;
            }
            Log.Info("Resetting zoom to 100%");
            SetZoom(webView2Control, ZoomScale[_baseZoomIdx]);
            _zoomIdx = _baseZoomIdx;
        }

        /// <summary>
        /// The control argument is ignored; the flag only blocks Increase, Decrease and Reset on
        /// this instance.
        /// </summary>
        public void DisableZoomHandling(WebView2 webView2Control)
        {
            _zoomEnabled = false;
            Log.Info("Disabled all zoom controls");
        }

        public void EnableZoomHandling(WebView2 webView2Control)
        {
            _zoomEnabled = true;
            Log.Info("Enabled all zoom controls");
        }
    }
}
