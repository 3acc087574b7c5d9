// Injected by WebBrowserApp (InjectInvisibleBrandbar) after ReauthenticationUtil puts the toolbar
// server in place of ${serverUrl} and the app's id in place of ${appId}: an invisible bar, a hidden
// frame on the server's session endpoint for this app, added once per page.
(function () {
    if (document.getElementById('toolbar-brand-bar')) { return; }
    var bar = document.createElement('iframe');
    bar.id = 'toolbar-brand-bar';
    bar.style.display = 'none';
    bar.src = '${serverUrl}appmarket/api/getTimeToInvalidate?appId=${appId}';
    document.body.appendChild(bar);
})();
