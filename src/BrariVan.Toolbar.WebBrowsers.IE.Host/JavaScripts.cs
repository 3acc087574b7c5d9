/*
 * Holds JavaScript source injected into IE pages, which call back to the host through
 * window.external (resize, error reporting, before-unload notifications). The before-unload
 * scripts work as a set. HookOnBeforeUnloadListeners captures listeners that page code registers
 * after it runs into window.attachedOnBeforeUnloadListeners, so it has to run before those
 * registrations. ApplyOnBeforeUnloadListeners wraps window.onbeforeunload to run them and suppress
 * the prompt. InvokeOnBeforeUnloadListenersAndGetResults runs them on demand and reports the
 * combined result to the host.
 */
namespace BrariVan.Toolbar.WebBrowsers.IE.Host
{
    internal static class JavaScripts
    {
        #region Create custom JS functions

        /// <summary>
        /// Defines a global sendNSCommand that acts only on 'resizeTo', forwarding width and height
        /// to window.external.callResizeTo; any other command name is ignored.
        /// </summary>
        public const string CreateSendNsCommandFunction = @"
            function sendNSCommand(commandName, width, height)
            {
                if(commandName !== 'resizeTo') return;
                window.external.callResizeTo(width, height);
            }
        ";

        #endregion

        #region Tb

        /// <summary>
        /// Runs the page's tbPostponedCommands only if it is defined as a function; an exception is
        /// reported to the host with line -1 instead of propagating.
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

        #endregion

        #region Script Error

        /// <summary>
        /// A window.onerror handler that returns true suppresses the browser's default script-error
        /// handling, so errors go only to window.external.reportError.
        /// </summary>
        public const string DisableScriptError = @"
            function noError(errorMsg, url, lineNumber)
            {
                window.external.reportError(errorMsg, url, lineNumber);
                return true;
            }

            window.onerror = noError;";

        #endregion

        #region onBeforeUnload

        /// <summary>
        /// Uses addEventListener where the page has it, falling back to attachEvent for older IE
        /// document modes that lack it.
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
        /// Replaces addEventListener/removeEventListener and attachEvent/detachEvent so that
        /// beforeunload listeners are stored in window.attachedOnBeforeUnloadListeners instead of
        /// being registered; every other event passes through to the real functions.
        /// onListenerAdded first removes the function, so adding f twice leaves the array as [f].
        /// Removal splices out the first matching entry. The early return skips the whole hook once
        /// the array exists.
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
                        if (evt == 'onbeforeunload') {
                            onListenerAdded(fun);
                        } else {
                            realAttachEvent(evt, fun);
                        }
                    }
                    window.detachEvent = function (evt, fun) {
                        if (evt == 'onbeforeunload') {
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
        /// Installs a one-shot onbeforeunload wrapper. It calls the previous handler and then each
        /// captured listener, where x || result lets the last truthy value win: with results "A",
        /// then undefined, then "B", result ends as "B". It restores the previous handler, and when
        /// the result is truthy it tells the host via onBeforeUnloadDialogSuppressed and returns
        /// undefined, so no leave-page prompt is shown.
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
        /// Combines handler and listener results the same way as ApplyOnBeforeUnloadListeners but
        /// without an event argument and without replacing the handler. The combined result, which
        /// may be undefined, goes to setOnBeforeUnloadResult under the page global
        /// onBeforeUnloadResultId, which has to be defined before this runs.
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


        #endregion
    }
}
