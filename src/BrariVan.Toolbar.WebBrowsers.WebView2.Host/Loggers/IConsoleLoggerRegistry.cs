/*
 * Registers log folders per browser id and shared worker URLs against browser ids; folders can be
 * queried by either.
 */
namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Loggers
{
    internal interface IConsoleLoggerRegistry
    {
        void RegisterBrowser(int browserId, string logFolder);
        void RegisterSharedWorker(string url, int browserId);
        string GetLogFolder(int browserId);
        string GetLogFolder(string url);
    }
}
