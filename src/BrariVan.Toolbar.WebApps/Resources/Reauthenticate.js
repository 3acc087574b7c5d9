// Run by WebBrowserApp.Reauthenticate after ReauthenticationUtil puts the authenticated session
// details address in place of ${url}: loads it in a hidden frame, so the server renews the app's
// session; the frame is removed once loaded.
(function () {
    var frame = document.createElement('iframe');
    frame.style.display = 'none';
    frame.onload = function () { frame.parentNode.removeChild(frame); };
    frame.src = '${url}';
    document.body.appendChild(frame);
})();
