// Injected by WebLoginBrowserController into each top-level web SSO login page (IE, ES5). Talks to the
// page's host through window.external (IEScriptingObject): styles the page with getCss(), fills the
// user name (and a password handed over once), shows the pending message, reports the page height and
// initialized(), or failed() on an error. The login itself ends when the page sets the CTSESSION
// cookie, which the controller picks up after each navigation.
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
        var userInput = null, passwordInput = null;
        for (var i = 0; i < inputs.length; i++) {
            var type = (inputs[i].type || '').toLowerCase();
            if (!passwordInput && type === 'password') { passwordInput = inputs[i]; }
            if (!userInput && (type === 'text' || type === 'email')) { userInput = inputs[i]; }
        }

        var userName = host.getUsername();
        if (userInput && userName) { userInput.value = userName; }
        if (userInput) {
            userInput.onchange = function () { host.setUsername(userInput.value); };
        }
        var password = host.getPassword();
        if (passwordInput && password) { passwordInput.value = password; }

        var message = host.getMessageAndClear();
        if (message) {
            var note = document.createElement('div');
            note.className = 'weblogin-message';
            note.appendChild(document.createTextNode(message));
            document.body.insertBefore(note, document.body.firstChild);
        }

        host.setHeight(document.body.scrollHeight);
        host.initialized();
    } catch (e) {
        try { host.log('WebLogin.js: ' + (e && e.message ? e.message : e)); } catch (ignored) { }
        host.failed();
    }
})();
