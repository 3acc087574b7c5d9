// Injected by WebLoginBrowserController into each top-level Azure MFA login page (IE, ES5). Talks to
// the page's host through window.external (IEScriptingObject): styles the page with getCss(), fills
// the user name (the second factor is the page's own), reports the page height and initialized(), or
// failed() on an error. The login ends when the web SSO server sets the CTSESSION cookie, which the
// controller picks up after each navigation.
(function () {
    var host = window.external;
    try {
        host.initializing();

        var style = document.createElement('style');
        style.type = 'text/css';
        if (style.styleSheet) { style.styleSheet.cssText = host.getCss(); }
        else { style.appendChild(document.createTextNode(host.getCss())); }
        document.getElementsByTagName('head')[0].appendChild(style);

        var inputs = document.getElementsByTagName('input');
        var userInput = null;
        for (var i = 0; i < inputs.length && !userInput; i++) {
            var type = (inputs[i].type || '').toLowerCase();
            if (type === 'email' || type === 'text') { userInput = inputs[i]; }
        }
        var userName = host.getUsername();
        if (userInput && userName && !userInput.value) { userInput.value = userName; }
        if (userInput) {
            userInput.onchange = function () { host.setUsername(userInput.value); };
        }

        host.setHeight(document.body.scrollHeight);
        host.initialized();
    } catch (e) {
        try { host.log('WebLogin.js: ' + (e && e.message ? e.message : e)); } catch (ignored) { }
        host.failed();
    }
})();
