/*
 * An immutable holder for three optional callbacks. BrowserPanelView passes them to the
 * load-failure cover, and any of them may be null.
 */
using System;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI
{
    public class ClientReactionStrategies
    {
        public Action RefreshRequest { get; }
        public Action ReloadAppRequest { get; }
        public Action OpenSupportContacts { get; }

        public ClientReactionStrategies(Action refreshRequest, Action reloadAppRequest, Action openSupportContacts)
        {
            RefreshRequest = refreshRequest;
            ReloadAppRequest = reloadAppRequest;
            OpenSupportContacts = openSupportContacts;
        }
    }
}
