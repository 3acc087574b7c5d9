// Run by WebSocketChecker in a hidden browser after it puts the address to check in place of
// <WS_URI>. Opens a WebSocket there and reports once, succeeded or not, with a message, through the
// host's connectivityChecked(succeeded, message) (the browser callback's ConnectivityChecked).
(function () {
    var reported = false;
    function report(succeeded, message) {
        if (reported) { return; }
        reported = true;
        window.external.connectivityChecked(succeeded, message);
    }
    try {
        var socket = new WebSocket('<WS_URI>');
        socket.onopen = function () {
            report(true, 'WebSocket connection opened');
            socket.close();
        };
        socket.onerror = function () { report(false, 'WebSocket connection failed'); };
        socket.onclose = function (e) { report(false, 'WebSocket connection closed (code ' + e.code + ')'); };
    } catch (e) {
        report(false, 'WebSocket could not be created: ' + (e && e.message ? e.message : e));
    }
})();
