/*
 * Binds the integrated Windows authentication login type and a logger to the shared WebView2 host.
 * All navigation handling comes from the base class.
 */
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using Microsoft.Web.WebView2.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Login.UI.UserControls
{
    public partial class IwaWebViewWrapper : WebViewWrapperBase
    {
        protected override WebView2 WebView => IwaWebView;
        protected override ILog Log { get; } = LogManager.GetLogger<IwaWebViewWrapper>();
        /// <summary>
        /// This value is passed along with the cookies when the base class completes the login.
        /// </summary>
        protected override LoginType LoginType => LoginType.IntegratedWindowsAuthentication;

        public IwaWebViewWrapper()
        {
            InitializeComponent();
        }
    }
}
