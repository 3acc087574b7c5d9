using System.Reflection;
using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The browser's IWebBrowser2: navigation and focus.
    /// </summary>
    public class WebBrowserWrapper : ComObjectWrapper<IWebBrowser2>
    {
        public WebBrowserWrapper(IWebBrowser2 comObject)
            : base(comObject)
        {
        }

        public void Navigate(string url)
        {
            object flags = null, targetFrameName = null, postData = null, headers = null;
            ComObject.Navigate(url, ref flags, ref targetFrameName, ref postData, ref headers);
        }

        /// <summary>
        /// Moves the keyboard focus into the page (the document's window focus()); nothing happens
        /// while there is no document.
        /// </summary>
        public void Focus()
        {
            var document = ComObject?.Document;
            if (document == null)
            {
                return;
            }

            var window = document.GetType().InvokeMember("parentWindow", BindingFlags.GetProperty, null, document, null);
            window?.GetType().InvokeMember("focus", BindingFlags.InvokeMethod, null, window, null);
        }
    }
}
