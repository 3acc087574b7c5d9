/*
 * Hosts the WebView2 login page for Azure MFA. It gives the base wrapper the XAML-declared
 * AzureWebView control, marks the flow as LoginType.AzureMFA, and supplies a logger for the
 * wrapper's shared logic.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Login.UI.ViewModels.Common;
using Microsoft.Web.WebView2.Core;

namespace  BrariVan.Toolbar.Login.UI.UserControls
{
    public partial class AzureWebViewWrapper : WebViewWrapperBase
    {
        protected override Microsoft.Web.WebView2.Wpf.WebView2 WebView => AzureWebView;
        protected override LoginType LoginType => LoginType.AzureMFA;
        protected override ILog Log { get; }= LogManager.GetLogger<AzureWebViewWrapper>();
        
        public AzureWebViewWrapper()
        {
            InitializeComponent();
        }

        
    }
}
