/*
 * Contract for showing a browser-described dialog over an owner window and returning its result
 * status.
 */
using System.Windows;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebApps.UI
{
    public interface INativeWebBrowserMessageBoxService
    {
        WebBrowserDialogResultStatus ShowDialog(Window owner, WebBrowserDialogDescriptorDto dialogDescriptor);
    }
}     
