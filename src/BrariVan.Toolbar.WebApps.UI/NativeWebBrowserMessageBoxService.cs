/*
 * Shows a WPF message box owned by a browser window and maps between the contract enums and the
 * WPF enums in both directions. Each Convert overload is a plain numeric cast, so it relies on the
 * two enums sharing underlying values; a value with no counterpart passes through as an unnamed
 * number.
 */
using System.Windows;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebApps.UI
{
    /// <summary>
    /// Shows native Windows message box as an owned dialog for browser window.
    /// </summary>
    /// <remarks>
    /// Encapsulates native Windows message boxes in a testable manner.
    /// </remarks>
    internal class NativeWebBrowserMessageBoxService : INativeWebBrowserMessageBoxService
    {
        /// <summary>
        /// The owner makes the box modal to that window, and OK is the default result passed to the
        /// box.
        /// </summary>
        public WebBrowserDialogResultStatus ShowDialog(Window owner, WebBrowserDialogDescriptorDto dialogDescriptor)
        {
            var result = MessageBox.Show(owner, 
                                         dialogDescriptor.Content, 
                                         dialogDescriptor.Title, 
                                         Convert(dialogDescriptor.Button), 
                                         Convert(dialogDescriptor.Image), 
                                         MessageBoxResult.OK);

            return Convert(result);
        }

        private WebBrowserDialogResultStatus Convert(MessageBoxResult result)
        {
            return (WebBrowserDialogResultStatus) result;
        }

        private MessageBoxImage Convert(WebBrowserDialogImageType imageType)
        {
            return (MessageBoxImage) imageType;
        }

        private MessageBoxButton Convert(WebBrowserDialogButtonType button)
        {
            return (MessageBoxButton) button;
        }
    }
}
