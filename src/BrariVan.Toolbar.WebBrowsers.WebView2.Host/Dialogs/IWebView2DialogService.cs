/*
 * Contract for showing a dialog for a browser id and awaiting a WPF MessageBoxResult.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Dialogs
{
    internal interface IWebView2DialogService
    {
        Task<System.Windows.MessageBoxResult> ShowDialog(int browserId, WebView2DialogDescriptor dialogDescriptor);
    }
}
