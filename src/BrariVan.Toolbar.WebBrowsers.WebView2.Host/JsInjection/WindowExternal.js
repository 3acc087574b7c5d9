// Added to each document by WebView2Browser (and to the current one by WebView2JsContextAdapter.JsInjection):
// the page scripts that the browser injects (JavaScripts) call the host through window.external, which
// here is the host object, WebView2HostObjectScript.
try { window.external = chrome.webview.hostObjects.sync.WebView2HostObjectScript; } catch (e) { /* host object not available in this frame */ }
