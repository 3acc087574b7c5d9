/*
 * Logs console messages at a LogDataLevel, either per browser id with source and line or per URL.
 */
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    internal interface IWebView2ConsoleLogger
    {
        void Log(int browserId, string message, string source, int line, LogDataLevel logLevel = LogDataLevel.INFO);

        void Log(string url, string message, LogDataLevel logLevel);
    }
}
