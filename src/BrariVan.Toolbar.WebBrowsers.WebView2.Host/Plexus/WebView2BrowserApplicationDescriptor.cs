/*
 * Holds a browser application's environment variables. A null dictionary becomes an empty one that
 * ignores case in names, while a supplied dictionary is kept with its own comparer.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Plexus
{
    internal sealed class WebView2BrowserApplicationDescriptor
    {
        public WebView2BrowserApplicationDescriptor(IDictionary<string, string> env)
        {
            EnvironmentVariables = env ?? new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        }

        public IDictionary<string, string> EnvironmentVariables { get; }
    }
}
