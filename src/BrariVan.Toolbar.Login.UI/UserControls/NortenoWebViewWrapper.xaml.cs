/*
 * Runs a scripted login inside a WebView2 page. Each time the control becomes visible, the flow
 * restarts and waits for the username page, then types the stored username and shows the image
 * from the page's .cronto element. The user's response code is then injected and submitted, and
 * the code polls until a different image appears. All page work runs as JavaScript on the
 * WebView's dispatcher, and element waits rely on web messages posted back from the page.
 * _usernameStageTcs links the navigation handler to the username stage, and _currentCrontoBase64
 * lets a refresh tell a new image from the old one.
 */
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Threading;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Login.UI.UserControls
{
    public partial class NortenoWebViewWrapper : WebViewWrapperBase
    {
        /// <summary>
        /// The navigation handler completes this when the username page loads, and its continuation
        /// runs the username stage. It is replaced on each restart and cancelled on abort, so an
        /// old continuation does not fire.
        /// </summary>
        private TaskCompletionSource _usernameStageTcs;
        /// <summary>
        /// Holds the base64 payload of the image currently shown, or null after an abort.
        /// RefreshCrontoImage compares against it to detect a changed image.
        /// </summary>
        private string _currentCrontoBase64;
        protected override WebView2 WebView => NortenoWebView;
        protected override ILog Log { get; } = LogManager.GetLogger<NortenoWebViewWrapper>();
        protected override LoginType LoginType => LoginType.NorteNo;

        public NortenoWebViewWrapper()
        {
            this.InitializeComponent();
            // Every time the control becomes visible the whole flow restarts from the starting
            // URL; hiding it does nothing here.
            this.IsVisibleChanged += (sender, args) =>
            {
                if (this.IsVisible)
                {
                    StartCrontoWorkflow();
                }
            };
        }

        private void StartCrontoWorkflow()
        {
            // Cancelling first means a username-stage continuation left from a previous run cannot
            // fire on the new run's navigation.
            AbortCrontoWorkflow();
            _usernameStageTcs = new TaskCompletionSource();
            // The continuation runs only when the task completes normally, not when it is
            // cancelled.
            _usernameStageTcs.Task.ContinueWith(NortenoUsernameStageLoaded, TaskContinuationOptions.OnlyOnRanToCompletion);

            // Cookies are cleared so the start URL begins a fresh session; the null-conditional
            // calls skip this while the WebView core is not yet initialized.
            WebView.CoreWebView2?.CookieManager?.DeleteAllCookies();
            WebView.Source = ViewModel.GetStartingUrl();

            // Hides any error from a previous attempt and shows the busy state until the username
            // stage finishes or fails.
            ViewModel.Step.CloseError();
            IsBusy = true;
        }


        private void AbortCrontoWorkflow()
        {
            // TrySetCanceled does nothing if the task has already finished or been cancelled, so
            // aborting twice does not throw.
            _usernameStageTcs?.TrySetCanceled();

            // Loading about:blank replaces the login page before the next start navigation, and
            // the displayed image and its stored payload are cleared with it.
            WebView.Source = new Uri("about:blank");
            CrontoImage.Source = null;
            _currentCrontoBase64 = null;
        }

        protected override async Task<bool> WebViewOnNavigationCompletedHandler(CoreWebView2NavigationCompletedEventArgs e)
        {
            // The base handler runs first. When it reports the navigation handled (a failure, or
            // the token-to-saml address), the username check is skipped.
            if (await base.WebViewOnNavigationCompletedHandler(e)) return true;

            try
            {
                // A match releases the username-stage continuation, and returning true marks this
                // navigation handled.
                if (IsNortenoUsernameStep(e))
                {
                    _usernameStageTcs.TryComplete();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error($"Error when handling navigation.", ex);

                ViewModel.NavigationFailed();
                IsBusy = false;
                return true;
            }

            return false;
        }

        private bool IsNortenoUsernameStep(CoreWebView2NavigationCompletedEventArgs e)
        {
            var pathAndQuery = WebView.Source.PathAndQuery;

            // This is a plain substring test on the WebView's current path and query, with '='
            // percent-encoded as %3D; the event args are not consulted.
            return pathAndQuery.Contains(@"/am/oauth2/global/authorize?response_type%3Dcode");
        }

        /// <summary>
        /// Runs as the continuation of _usernameStageTcs. Any failure while typing the username or
        /// reading the image puts the view model in its failure state, and the busy flag is cleared
        /// either way.
        /// </summary>
        private async Task NortenoUsernameStageLoaded(Task task)
        {
            try
            {
                await SendUsername();
                await ReadAndDisplayCrontoImage();
            }
            catch (Exception e)
            {
                Log.Error(e);

                ViewModel.NavigationFailed();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnNextBtnClick(object sender, RoutedEventArgs e)
        {
            // Fire-and-forget is used because SendResponseCode catches its own errors and manages
            // the busy state.
            TaskHelper.IgnoreAwait(SendResponseCode());
        }

        private void ResponseCodeTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TaskHelper.IgnoreAwait(SendResponseCode());
            }
        }

        private void OnTryAgainBtnClick(object sender, RoutedEventArgs e)
        {
            // Restarts from scratch: the pending stage is cancelled, cookies are cleared and the
            // start URL reloads.
            StartCrontoWorkflow();
        }

        private async Task SendUsername()
        {
            var username = ViewModel.Step.AuthenticationContext.Username;
            var selector = "#IDToken1";

            Log.Debug($"Sending username {username}");
            // Waits up to 5 s for the #IDToken1 element to appear before typing into it.
            await WaitElementExists(selector, TimeSpan.FromSeconds(5));

            await SendText(username, selector);
            // Clicks the element at index 2 of the page's first form.
            await Click(2);
        }

        private async Task ReadAndDisplayCrontoImage()
        {
            // The first image gets a 10 s wait, longer than the 2 s per attempt used when
            // refreshing.
            var timeout = TimeSpan.FromSeconds(10);
            var base64 = await GetCrontoImage(timeout);

            await RenderCrontoImage(base64);
        }

        /// <summary>
        /// Polls until the page shows an image different from _currentCrontoBase64, or until the
        /// timeout runs out. Example with 5 s: reads returning the old image are retried every 200
        /// ms, and once the 5 s delay wins the race the failure state is set instead of rendering.
        /// A read that throws propagates to the caller.
        /// </summary>
        private async Task RefreshCrontoImage(TimeSpan timeout)
        {
            Log.Info($"Refreshing Cronto image");

            var retryInterval = TimeSpan.FromMilliseconds(200);
            var attemptTimeout = TimeSpan.FromSeconds(2);

            // This clock starts before the first read, so the overall budget covers every read,
            // not just the waits between them.
            var timeoutTask = Task.Delay(timeout);
            var base64 = await GetCrontoImage(attemptTimeout);


            while (base64 == _currentCrontoBase64)
            {
                Log.Info($"Cronto image is the same as the old one. Waiting {retryInterval.Milliseconds} ms.");
                var retryIntervalTask = Task.Delay(retryInterval);

                var winnerTask = await Task.WhenAny(timeoutTask, retryIntervalTask);
                // The deadline is checked only between reads, so a read already in progress can
                // run up to its 2 s past it.
                if (winnerTask == timeoutTask)
                {
                    Log.Error($"Could not refresh Cronto image after {timeout.Seconds} seconds. Displaying failure state.");
                    ViewModel.NavigationFailed();

                    IsBusy = false;
                    return;
                }

                base64 = await GetCrontoImage(attemptTimeout);
            }

            Log.Info($"New Cronto image received - most likely the user entered a wrong response code.");

            await RenderCrontoImage(base64);
        }

        /// <summary>
        /// Waits for the .cronto element, reads its src through script, and returns only the part
        /// after the first comma. For example, src 'data:image/png;base64,XYZ' gives 'XYZ'. Throws
        /// InvalidOperationException when the src is missing or has no comma.
        /// </summary>
        private async Task<string> GetCrontoImage(TimeSpan timeout)
        {
            const string crontoImageSelector = ".cronto";

            Log.Debug($"Trying to read Cronto image. Selector: '{crontoImageSelector}'");

            await WaitElementExists(crontoImageSelector, timeout);
            var getImageSourceScript = $"return document.querySelector('{crontoImageSelector}').src;";
            var response = await ExecuteScriptAsync(getImageSourceScript);

            // ExecuteScriptAsync returns JSON text, so a null src arrives as the literal string
            // null.
            if (string.IsNullOrEmpty(response) || response.Equals("null", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Cronto image not found or src is empty.");
            }

            // Turns the JSON string literal into the plain string, removing its quotes and
            // escapes.
            var unescapedImageSource = JsonConvert.DeserializeObject<string>(response);

            var commaIndex = unescapedImageSource.IndexOf(',');
            if (commaIndex == -1)
            {
                throw new InvalidOperationException("Invalid Data URL format: could not find comma.");
            }

            var base64String = unescapedImageSource.Substring(commaIndex + 1);
            return base64String;
        }

        /// <summary>
        /// Decodes the base64 into a bitmap, shows it on the UI thread and records it as current.
        /// Malformed base64 throws FormatException before anything changes.
        /// </summary>
        private async Task RenderCrontoImage(string base64Data)
        {
            Log.Info($"Setting new Cronto image.");

            byte[] crontoImageBytes = Convert.FromBase64String(base64Data);
            using var stream = new MemoryStream(crontoImageBytes);

            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad decodes the whole image during EndInit, so the memory stream can be disposed
            // when this method returns.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = stream;
            bitmapImage.EndInit();

            // Freezing lets the bitmap be used on the dispatcher thread even when it was built on
            // another thread.
            bitmapImage.Freeze();

            await Dispatcher.InvokeAsync(() => CrontoImage.Source = bitmapImage);
            // The payload is recorded only after the image is set, so the next refresh compares
            // against what is actually shown.
            _currentCrontoBase64 = base64Data;

            Log.Info($"Cronto image set successfully.");
        }

        /// <summary>
        /// Types the textbox content into #IDToken3, clicks form element 1, and waits up to 5 s for
        /// a new image. The busy state covers the whole sequence, and any exception sets the
        /// failure state.
        /// </summary>
        private async Task SendResponseCode()
        {
            try
            {
                IsBusy = true;

                var responseCodeSelector = "#IDToken3";
                await SendText(ResponseCodeTextBox.Text, responseCodeSelector);

                await Click(1);

                await RefreshCrontoImage(TimeSpan.FromSeconds(5));
            }
            catch (Exception e)
            {
                Log.Error($"Error when sending response code.", e);

                ViewModel.NavigationFailed();
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Resolves when the page reports that the selector matches an element, using a page-side
        /// poll that posts a unique id back through web messaging. A zero or omitted timeout
        /// becomes 15 s. The same timeout bounds both the page poll and the returned task, through
        /// TaskHelper.TimeoutAfter.
        /// </summary>
        private Task WaitElementExists(string selector, TimeSpan timeout = default)
        {
            if (timeout == default)
            {
                timeout = TimeSpan.FromSeconds(15);
            }
            // A fresh id per call lets the handler ignore messages that belong to other concurrent
            // waits.
            var randomGuid = Guid.NewGuid().ToString();

            Log.Debug($"Waiting for element with selector '{selector}', timeout '{timeout}', execution id '{randomGuid}'");

            var tcs = new TaskCompletionSource();

            EventHandler<CoreWebView2WebMessageReceivedEventArgs> onWebMessageReceived = null;
            onWebMessageReceived = (sender, args) =>
            {
                try
                {
                    Log.Debug($"Received WebView.CoreWebView2.WebMessageReceived. Message: \r\n{args.WebMessageAsJson}");

                    var unquotedMessage = JsonConvert.DeserializeObject<string>(args.WebMessageAsJson);

                    // Messages carrying other ids are ignored; the handler removes itself only
                    // when its own id arrives.
                    if (unquotedMessage == randomGuid)
                    {
                        WebView.CoreWebView2.WebMessageReceived -= onWebMessageReceived;
                        tcs.TryComplete();
                    }
                }
                catch (Exception e)
                {
                    Log.Error($"Error when handling WebView.CoreWebView2.WebMessageReceived", e);
                }
            };

            // Subscribing synchronously on the WebView's thread before the script starts means the
            // page's reply cannot arrive before anyone listens.
            WebView.Dispatcher.Invoke(() =>
            {
                WebView.CoreWebView2.WebMessageReceived += onWebMessageReceived;
            });

            // language=JavaScript
            var script = $@"    const guid = '{randomGuid}';
    const selector = '{selector}';
" + // can't use a raw string here because we can mix it with string formatting
$"    const timeout = '{timeout.TotalMilliseconds}';\r\n" +
@"    let intervalId = null;
    let elapsedTime = 0;

    function findElementAndPost() {
        const element = document.querySelector(selector);
        if (element) {
            // Element found, post it and stop polling
            window.chrome.webview.postMessage(guid);
            clearInterval(intervalId);
        } else {
            elapsedTime += 200;
            if (elapsedTime >= timeout) {
                // Timeout reached, stop polling
                console.error(`Element with selector '${selector}' not found within ${timeout}ms.`);
                clearInterval(intervalId);
            }
        }
    }

    intervalId = setInterval(findElementAndPost, 200); // Check every 200ms
";
            // The script returns right after starting its interval, so it is not awaited;
            // completion comes through the web message instead. With a 5 s timeout the page stops
            // after 25 misses at 200 ms each, when elapsedTime reaches 5000.
            TaskHelper.IgnoreAwait(ExecuteScriptAsync(script));

            return TaskHelper.TimeoutAfter(tcs.Task, timeout);
        }

        /// <summary>
        /// Types text into the matched element by setting the value through the prototype's native
        /// setter and firing keydown, keypress, input and keyup for each character, then change at
        /// the end. The text is embedded as a JSON literal so its quotes cannot end the string, and
        /// null becomes empty. A missing element or setter comes back as a returned string, not an
        /// exception.
        /// </summary>
        private Task SendText(string text, string selector)
        {
            Log.Debug($"Sending text '{text}' to element with selector='{selector}'");

            // language=JavaScript
            var script = @$"
    const selector = '{selector}';
    const value = {JsonConvert.SerializeObject(text ?? string.Empty)};
    const element = document.querySelector(selector);
 
    if (!element) return `${{selector}} not found`;
 
    element.focus();
 
    // Clear existing value using native setter
    const proto = Object.getPrototypeOf(element);
    const descriptor = Object.getOwnPropertyDescriptor(proto, 'value');
    const setValue = descriptor && descriptor.set;
    if (!setValue) return 'No native value setter';
 
    setValue.call(element, '');
    element.dispatchEvent(new Event('input', {{ bubbles: true }}));
 
    for (const char of value) {{
      const keyCode = char.charCodeAt(0);
 
      element.dispatchEvent(
        new KeyboardEvent('keydown', {{ key: char, keyCode, which: keyCode, bubbles: true }})
      );
      element.dispatchEvent(
        new KeyboardEvent('keypress', {{ key: char, keyCode, which: keyCode, bubbles: true }})
      );
 
      setValue.call(element, element.value + char);
      element.dispatchEvent(new Event('input', {{ bubbles: true }}));
 
      element.dispatchEvent(
        new KeyboardEvent('keyup', {{ key: char, keyCode, which: keyCode, bubbles: true }})
      );
    }}
 
    element.dispatchEvent(new Event('change', {{ bubbles: true }}));
    return element;
";
            return ExecuteScriptAsync(script);
        }

        /// <summary>
        /// Clicks the element at the given index in the page's first form, so the index depends on
        /// that form's layout.
        /// </summary>
        private Task Click(int elementIndex)
        {
            Log.Debug($"Sending a click to form element with index={elementIndex}");

            // language=JavaScript
            var script = $@"
    const btn = document.forms[0].elements[{elementIndex}];
    btn.click();";

            return ExecuteScriptAsync(script);
        }

        /// <summary>
        /// Wraps the script in a function that returns the script's own return value, true if it
        /// returns nothing, or the caught JS error. Script errors therefore come back as results
        /// instead of faulted tasks. Runs on the WebView's dispatcher and returns the JSON-encoded
        /// result.
        /// </summary>
        private async Task<string> ExecuteScriptAsync(string script)
        {
            // language=JavaScript
            script = $@"
(function () {{ 
    try {{
{script}
    }} 
    catch (e) {{
        return e;
    }} 
    return true; 
}}) ();";

            var guid = Guid.NewGuid();
            Log.Debug($"Executing script (execution id {guid}): \r\n{script}");
            // The outer await waits for the dispatcher call and yields the script task; the inner
            // await waits for the script's result.
            var result = await await WebView.Dispatcher.InvokeAsync(() => WebView.CoreWebView2.ExecuteScriptAsync(script));

            Log.Debug($"Script returned (execution id {guid}): \r\n{result}");

            return result;
        }

        private void OnUsernameBtnClick(object sender, RoutedEventArgs e)
        {
            // Re-runs the username step on demand, without waiting for a navigation.
            TaskHelper.IgnoreAwait(SendUsername());
        }

        private void OnImageBtnClick(object sender, RoutedEventArgs e)
        {
            // Re-reads and shows the image on demand, with the same 10 s wait as the first read.
            TaskHelper.IgnoreAwait(ReadAndDisplayCrontoImage());
        }
    }
}
