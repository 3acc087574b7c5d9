/*
 * Console log severities, ordered by value from DEBUG (0) to ERROR (3).
 */
namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers
{
    internal enum LogDataLevel
    {
        DEBUG = 0,
        INFO = 1,
        WARN = 2,
        ERROR = 3
    }
}
