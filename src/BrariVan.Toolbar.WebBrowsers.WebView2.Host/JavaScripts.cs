
/*
 * JavaScript snippets kept as string constants for injection into pages, each calling back to the
 * host through window.external. The beforeunload snippets form a set: HookOnBeforeUnloadListeners
 * diverts 'beforeunload' registrations into window.attachedOnBeforeUnloadListeners, then
 * ApplyOnBeforeUnloadListeners or InvokeOnBeforeUnloadListenersAndGetResults combine those
 * listeners with window.onbeforeunload. Listeners a page adds before the hook runs stay with the
 * browser and are not collected.
 */
namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    static class JavaScripts
    {
        /// <summary>
        /// Defines a global sendNSCommand that passes width and height to window.external.resizeTo
        /// only for 'resizeTo'. Any other command, such as sendNSCommand('close'), returns without
        /// effect.
        /// </summary>
        public const string CreateSendNsCommandFunction = @"
            function sendNSCommand(commandName, width, height)
            {
                if(commandName !== 'resizeTo') return;
                window.external.resizeTo(width, height);
            }
        ";

        /// <summary>
        /// Calls tbPostponedCommands only if the page defined it as a function. A thrown error is
        /// sent to reportError with -1 as its line number.
        /// </summary>
        public const string ExecuteTbPostponedCommands = @"
            try
            {
                if (typeof tbPostponedCommands === ""function"") {
                    tbPostponedCommands();
                }
            }
            catch(e)
            {
                window.external.reportError(e.message, document.url, -1)
            }

        ";

        /// <summary>
        /// Sends uncaught script errors to window.external.reportError. Returning true from
        /// window.onerror stops the browser's default error handling, and this assignment replaces
        /// any handler the page had set.
        /// </summary>
        public const string DisableScriptError = @"
            function noError(errorMsg, url, lineNumber)
            {
                window.external.reportError(errorMsg, url, lineNumber);
                return true;
            }

            window.onerror = noError;";

        /// <summary>
        /// Listens for beforeunload through addEventListener, or through attachEvent where only
        /// that exists, and calls window.external.onBeforeUnloadCompleted from a 1 ms timer rather
        /// than directly. If HookOnBeforeUnloadListeners ran first, this registration lands in its
        /// collected list instead.
        /// </summary>
        public const string SubscribeToOnBeforeUnload = @"
            (function() {
                var onBeforeUnload = function()
                {
                    // If the current page shows confirmation dialog, then the function passed to timer will be executed only after dialog is closed.
                    setTimeout(window.external.onBeforeUnloadCompleted, 1);
                }
                if (window.addEventListener)
                {
                    window.addEventListener('beforeunload', onBeforeUnload);
                }
                else if (window.attachEvent)
                {
                    window.attachEvent('onbeforeunload', onBeforeUnload);
                }
            })();
            ";

        /// <summary>
        /// Wraps the add/remove and attach/detach functions so that 'beforeunload' listeners go
        /// into window.attachedOnBeforeUnloadListeners, while other events reach the saved
        /// originals. Adding a function first removes any earlier copy of it, so adding f twice
        /// stores it once. The early return fires only once that array exists, that is, after a
        /// first listener is added. When attachEvent is present, a defined global onBeforeUnload is
        /// attached through the original attachEvent, outside the list.
        /// </summary>
        public const string HookOnBeforeUnloadListeners = @"
            (function () {
                if (window.attachedOnBeforeUnloadListeners) {
                    return;
                }
                var realAddEventListener = window.addEventListener;
                var realRemoveEventListener = window.removeEventListener;
                var realAttachEvent = window.attachEvent;
                var realDetachEvent = window.detachEvent;
                function onListenerAdded(fun) {
                    onListenerRemoved(fun);
                    if (!window.attachedOnBeforeUnloadListeners) {
                        window.attachedOnBeforeUnloadListeners = [ ];
                    }
                    window.attachedOnBeforeUnloadListeners.push(fun);
                }
                function onListenerRemoved(fun) {
                    if (window.attachedOnBeforeUnloadListeners)
                    {
                        for(var i in window.attachedOnBeforeUnloadListeners) {
                            if(window.attachedOnBeforeUnloadListeners[i] == fun) {
                                window.attachedOnBeforeUnloadListeners.splice(i,1);
                                break;
                            }
                        }
                    }
                }
                if (realAddEventListener) {
                    window.addEventListener = function (evt, fun, flag) {
                        if (evt == 'beforeunload') {
                            onListenerAdded(fun);
                        } else {
                            realAddEventListener(evt, fun, flag);
                        }
                    }
                    window.removeEventListener = function (evt, fun, flag) {
                        if (evt == 'beforeunload') {
                            onListenerRemoved(fun);
                        } else {
                            realRemoveEventListener(evt, fun, flag);
                        }
                    }
                }
                if (realAttachEvent) {
                    window.attachEvent = function (evt, fun) {
                        if (evt == 'beforeunload') {
                            onListenerAdded(fun);
                        } else {
                            realAttachEvent(evt, fun);
                        }
                    }
                    window.detachEvent = function (evt, fun) {
                        if (evt == 'beforeunload') {
                            onListenerRemoved(fun);
                        } else {
                            realDetachEvent(evt, fun);
                        }
                    }
                    if (typeof onBeforeUnload !== 'undefined') {
                        realAttachEvent('beforeunload', onBeforeUnload);
                    }
                }
            })();";

        /// <summary>
        /// Installs a one-shot onbeforeunload wrapper. It runs the original handler, then each
        /// collected listener, keeping the last truthy return: original 'A', then undefined, then
        /// 'B' gives 'B'. It then restores the original handler. A truthy result becomes an
        /// onBeforeUnloadDialogSuppressed call plus an undefined return, so no leave prompt is
        /// requested. The try covers only installing the wrapper.
        /// </summary>
        public const string ApplyOnBeforeUnloadListeners = @"
            (function () {
                try
                {
                    var curOnBeforeUnload = window.onbeforeunload;
                    window.onbeforeunload = function(evt) {
                        var result = undefined;
                        if (curOnBeforeUnload) {
                            result = curOnBeforeUnload(evt);
                        }
                        if (window.attachedOnBeforeUnloadListeners) {
                            for (var i=0; i<window.attachedOnBeforeUnloadListeners.length; i++) {
                                result = window.attachedOnBeforeUnloadListeners[i](evt) || result;
                            }
                        }
                        window.onbeforeunload = curOnBeforeUnload;
                        if (result) {
                            window.external.onBeforeUnloadDialogSuppressed();
                            result = undefined
                        }
                        return result;
                    }
                }
                catch(e)
                {
                    window.external.reportError(e.message, document.url, -1);
                }
            })();";

        /// <summary>
        /// Runs the same combination at once, without an event, and passes the result to
        /// setOnBeforeUnloadResult along with onBeforeUnloadResultId, which must already exist in
        /// page scope. If it does not, the ReferenceError is caught and reported.
        /// </summary>
        public const string InvokeOnBeforeUnloadListenersAndGetResults = @"
            (function () {
                try
                {
                    var result = undefined;
                    var curOnBeforeUnload = window.onbeforeunload;
                    if (curOnBeforeUnload) {
                        result = curOnBeforeUnload();
                    }
                    if (window.attachedOnBeforeUnloadListeners) {
                        for (var i=0; i<window.attachedOnBeforeUnloadListeners.length; i++) {
                            result = window.attachedOnBeforeUnloadListeners[i]() || result;
                        }
                    }
                    window.external.setOnBeforeUnloadResult(onBeforeUnloadResultId, result);
                }
                catch(e)
                {
                    window.external.reportError(e.message, document.url, -1);
                }
            })();";
             
    }
}
