/*
 * Exposed to page script through COM, so that content shown in an IEBrowser can call back into the
 * host. Window requests, such as resizing, minimizing or the before-unload steps, go straight to
 * the owning browser on the calling thread. App, favorites and SAML notifications are queued on
 * the thread pool for the callback adaptor, so the calling script does not wait for them. Every
 * call logs the browser id.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.InternetExplorer;
using BrariVan.Toolbar.WebBrowsers.Common;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    /// <summary>
    /// ComVisible lets script reach the public members by their names, so these lower-case names
    /// are the ones page code calls.
    /// </summary>
    [ComVisible(true)]
    public class IEScriptingObject
    {
        private static readonly ILog Log = LogManager.GetLogger<IEScriptingObject>();

        private readonly IEBrowser _browser;
        private readonly IWebBrowserHostCallbackAdaptor _callbackAdaptor;

        /// <summary>
        /// Each scripting object is bound to one browser for its whole life.
        /// </summary>
        internal IEScriptingObject(IEBrowser browser,
                                   IWebBrowserHostCallbackAdaptor callbackAdaptor)
        {
            _browser = browser;
            _callbackAdaptor = callbackAdaptor;
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public Boolean isToolbarNG()
        {
            return true;
        }

        /// <summary>
        /// callResizeTo and resizeTo behave the same: both pass the width and height on unchanged,
        /// with no range check.
        /// </summary>
        public void callResizeTo(Int32 width, Int32 height)
        {
            Log.InfoFormat("Browser {0} callResizeTo: width={1}, height={2}", _browser.Id, width, height);
            _browser.Resize(width, height);
        }

        public void resizeTo(Int32 width, Int32 height)
        {
            Log.InfoFormat("Browser {0} resizeTo: width={1}, height={2}", _browser.Id, width, height);
            _browser.Resize(width,height);
        }

        public void bringToFront()
        {
            Log.InfoFormat("Browser {0} bringToFront", _browser.Id);
            _browser.BringToFront();
        }

        public void minimize()
        {
            Log.InfoFormat("Browser {0} minimize", _browser.Id);
            _browser.Minimize();
        }

        public void maximize()
        {
            Log.InfoFormat("Browser {0} maximize", _browser.Id);
            _browser.Maximize();
        }
        
        /// <summary>
        /// Only logs the script error; nothing is passed on.
        /// </summary>
        public void reportError(String message, String url, Int32 lineNumber)
        {
            Log.InfoFormat("Browser {0} reportError: message='{1}', url='{2}', lineNumber={3}", _browser.Id, message, url, lineNumber);
        }

        /// <summary>
        /// The url is only logged; LaunchApp receives the id and null.
        /// </summary>
        public void launchApp(String id, String url)
        {
            Log.InfoFormat("Browser {0} launchApp: id={1}, url='{2}'", _browser.Id, id, url);

            // Queued on the thread pool and not awaited, so the script call returns at once.
            // IgnoreAwait is given the logger and a message with the browser id for any failure.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.LaunchApp(id, null)), Log,
                                    "Browser {0} Exception while handling launchApp", _browser.Id);
        }

        public void openAppMarket()
        {
            Log.InfoFormat("Browser {0} openAppMarket", _browser.Id);

            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.OpenAppMarket()), Log,
                                   "Browser {0} Exception while handling openAppMarket", _browser.Id);
        }

        public void appDeleted(String id)
        {
            Log.InfoFormat("Browser {0} appDeleted: id={1}", _browser.Id, id);

            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.AppDeleted(id)), Log,
                                   "Browser {0} Exception while handling appDeleted", _browser.Id);
        }

        public void appAdded(String id)
        {
            Log.InfoFormat("Browser {0} appAdded: id={1}", _browser.Id, id);

            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.AppAdded(id)), Log,
                                   "Browser {0} Exception while handling appAdded", _browser.Id);
        }

        /// <summary>
        /// The apps string is passed on exactly as script supplied it.
        /// </summary>
        public void favoritesChanged(String apps)
        {
            Log.InfoFormat("Browser {0} change favorites {1}", _browser.Id, apps);

            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.FavoritesChanged(apps)), Log,
                                   "Browser {0} Exception while handling favoritesChanged", _browser.Id);
        }

        /// <summary>
        /// Only the event is logged, not the SAML value, and the failure message here carries no
        /// browser id.
        /// </summary>
        public void samlChanged(String saml)
        {
            Log.InfoFormat("Browser {0} SamlChanged", _browser.Id);

            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => _callbackAdaptor.SamlChanged(saml)), Log,
                                   "Exception while handling samlChanged");
        }

        public void log(String message)
        {
            Log.InfoFormat("Browser {0} has logged a message: {1}", _browser.Id, message);
        }

        /// <summary>
        /// This and the next two members hand the before-unload outcome from script to the browser,
        /// synchronously on the calling thread.
        /// </summary>
        public void onBeforeUnloadCompleted()
        {
            Log.InfoFormat("Browser {0} onBeforeUnloadCompleted", _browser.Id);
            _browser.OnBeforeUnloadCompleted();
        }

        public void onBeforeUnloadDialogSuppressed()
        {
            Log.InfoFormat("Browser {0} onBeforeUnloadDialogSuppressed", _browser.Id);
            _browser.OnBeforeUnloadDialogSuppressed();
        }

        /// <summary>
        /// Both strings reach the browser unchanged.
        /// </summary>
        public void setOnBeforeUnloadResult(String onBeforeUnloadResultId, String onBeforeUnloadResult)
        {
            Log.InfoFormat("Browser {0} setOnBeforeUnloadResult: onBeforeUnloadResultId = {1}, onBeforeUnloadResult = {2}", _browser.Id, onBeforeUnloadResultId, onBeforeUnloadResult);
            _browser.SetOnBeforeUnloadResult(onBeforeUnloadResultId, onBeforeUnloadResult);
        }

        public void crashHost()
        {
            GCHandle.FromIntPtr(new IntPtr(32323));
        }

        public void freezeHost()
        {
            Thread.Sleep(TimeSpan.FromHours(1));
        }
    }
}
