/*
 * Runs work against the document of an IE browser through COM. InvokeWithDocument hands the
 * document to a callback, and ExecuteJavaScript runs script through the document's window. Both
 * skip the work with a warning when the browser object is gone, and both log errors instead of
 * throwing. A failed script run is retried by scheduling RetryExecuteJavaScript on the main
 * context. That method counts down attempts, pauses between steps and reschedules itself after
 * errors.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using mshtml;

namespace BrariVan.Toolbar.Foundation.InternetExplorer
{
    public static class WebBrowserExtensions
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WebBrowserExtensions));

        public static void InvokeWithDocument(this IComWebBrowser webBrowser, string actionName, Action<IHTMLDocument2> documentAction)
        {
            try
            {
                var webBrowserObject = webBrowser.WebBrowserObject;
                if (webBrowserObject == null)
                {
                    Log.WarnFormat("Cannot invoke '{0}' in IE browser, probably the browser was closed.", actionName);
                    return;
                }

                Log.TraceFormat("Try to invoke '{0}' into IE browser - {1}", actionName, webBrowser.LocationUrl);
                var aDoc = webBrowserObject.Document as IHTMLDocument2;
                // A document that is not an IHTMLDocument2 is skipped without a log entry.
                if (aDoc == null) return;

                try
                {
                    documentAction(aDoc);
                }
                finally
                {
                    // The RCW is released after the callback returns, so the callback must not
                    // keep the document for later use.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(aDoc);
                }

            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Can not invoke '{0}' into IE browser", ex, actionName);
            }
        }

        public static void ExecuteJavaScript(this IComWebBrowser webBrowser, string scriptName, string scriptSource, int retries = 3)
        {
            try
            {
                // dynamic makes the call chain below bind late through COM.
                dynamic webBrowserObject = webBrowser.WebBrowserObject;
                if (webBrowserObject == null)
                {
                    Log.WarnFormat("Cannot invoke '{0}' javascript in IE browser, probably the browser was closed.", scriptName);
                    return;
                }

                Log.DebugFormat("Trying to invoke '{0}' javascript in IE browser - {1}", scriptName, webBrowser.LocationUrl);
                    webBrowserObject.Document.parentWindow.execScript(scriptSource, "JScript");
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Failed to invoke '{0}' javascript in IE browser", ex, scriptName);
                // The retry runs on the main context and is not awaited, so this call returns
                // before any retry happens.
                TaskHelper.IgnoreAwait(TaskHelper.ScheduleInMainContext(() => RetryExecuteJavaScript(webBrowser, scriptName, scriptSource, retries), CancellationToken.None));
            }
        }

        private static async Task RetryExecuteJavaScript(this IComWebBrowser webBrowser, string scriptName, string scriptSource, int attemptsLeft)
        {
            // With the default of three, up to three retries run after the first failure (3, 2,
            // 1), and the call that receives zero logs this error and stops.
            if (attemptsLeft == 0)
            {
                Log.ErrorFormat("Cannot invoke '{0}' javascript in IE browser. No retry attempts left", scriptName);
                return;
            }

            Log.InfoFormat("Retry to execute '{0}' javascript in IE browser ({1} attempts left)", scriptName, attemptsLeft);
            // Each attempt waits 100 ms before reading the document, 100 ms before reading the
            // window and 100 ms before running the script.
            await Task.Delay(100);
            try
            {
                dynamic document = webBrowser.WebBrowserObject?.Document;
                if (document == null)
                {
                    Log.DebugFormat("document == null");
                    // A missing document or window is retried at once within this await chain,
                    // while an exception reschedules the retry on the main context.
                    await RetryExecuteJavaScript(webBrowser, scriptName, scriptSource, attemptsLeft - 1);
                    return;
                }

                await Task.Delay(100);
                var parentWindow = document.parentWindow;
                if (parentWindow == null)
                {
                    Log.DebugFormat("parentWindow == null");
                    await RetryExecuteJavaScript(webBrowser, scriptName, scriptSource, attemptsLeft - 1);
                    return;
                }

                await Task.Delay(100);
                parentWindow.execScript(scriptSource, "JScript");
            }
            catch (Exception ex)
            {
                Log.WarnFormat("Failed to invoke '{0}' javascript in IE browser", ex, scriptName);
                TaskHelper.IgnoreAwait(TaskHelper.ScheduleInMainContext(() => RetryExecuteJavaScript(webBrowser, scriptName, scriptSource, attemptsLeft - 1), CancellationToken.None));
            }
        }
    }
}
